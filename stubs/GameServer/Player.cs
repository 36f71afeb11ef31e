// Stand-in for the game server: a player's profile (or a bot's seat) kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public class Player
	{
		static readonly string[] botNames = { "Ivan", "Olga", "Petr", "Anna", "Boris", "Masha" };
		// Avatar bytes 1..6 (body, face, mustache, hair, hat, other) and the item list each is taken from.
		public static readonly string[] AvatarSlots = { null, "body", "face", "beard", "hair", "hat", "other" };

		public string Id, Name = "";
		public uint Key;
		public bool IsBot, InLobby, AdBonus;
		public double InLobbySince;
		public int Gold, Diamond, Rating, Score, Energy, MaxEnergy, EnergyRestoreTime, EnergyCooldown, UnlimitTime;
		// {gender (0 female, 1 male), body, face, mustache, hair, hat, other}; 0 = no item.
		public int[] Avatar = new int[7];
		public Dictionary<string, List<int>> Items = new Dictionary<string, List<int>>
		{
			["hat"] = new List<int> { 1, 2, 3, 4, 5 }, ["hair"] = new List<int> { 1, 2, 3 }, ["face"] = new List<int> { 1, 2, 3 },
			["beard"] = new List<int> { 1, 2 }, ["body"] = new List<int> { 1, 2, 3 }, ["other"] = new List<int> { 1, 2 }
		};
		public List<int> Emojies = Enumerable.Range(1, 5).ToList();
		public List<int> Phrases = Enumerable.Range(1, 6).ToList();
		public Table Table;
		// Server-pushed events ({"type":..., ...}) for the envelope of this player's next reply.
		public List<object> Events = new List<object>();

		Player() { }

		public Player(string id, uint key, ServerSettings s, int now)
		{
			Id = id;
			Key = key;
			Gold = s.StartGold;
			Diamond = s.StartDiamond;
			Energy = s.StartEnergy;
			MaxEnergy = s.MaxEnergy;
			EnergyCooldown = s.EnergyCooldown;
			EnergyRestoreTime = now;
			Rating = s.StartRating;
			SetGender(true);
		}

		public static Player Bot(int tableId, Player rival, Random rng)
		{
			var bot = new Player { Id = "bot" + tableId, IsBot = true, Name = botNames[rng.Next(botNames.Length)] };
			bot.Rating = Math.Max(0, rival.Rating + rng.Next(-50, 51));
			bot.Avatar = new[] { rng.Next(2), rng.Next(1, 4), rng.Next(1, 4), rng.Next(3), rng.Next(4), rng.Next(4), 0 };
			return bot;
		}

		/// <summary>The starting look of the chosen gender, from the first owned items.</summary>
		public void SetGender(bool male)
		{
			Avatar = new[] { male ? 1 : 0, Items["body"][0], Items["face"][0], 0, Items["hair"][0], 0, 0 };
		}

		/// <summary>Byte i of the ulong is Avatar[i].</summary>
		public string AvatarString
		{
			get
			{
				ulong v = 0;
				for (int i = 0; i < Avatar.Length; i++)
					v |= (ulong)(Avatar[i] & 0xFF) << (8 * i);
				return v.ToString();
			}
		}

		/// <summary>Takes a packed avatar when it keeps the gender and every item is owned (or none where none is allowed).</summary>
		public bool SetAvatar(ulong packed)
		{
			var a = Enumerable.Range(0, 8).Select(i => (int)((packed >> (8 * i)) & 0xFF)).ToArray();
			if (a[7] != 0 || a[0] != Avatar[0])
				return false;
			for (int i = 1; i < 7; i++)
				if (!(a[i] == 0 && i >= 3) && !Items[AvatarSlots[i]].Contains(a[i]))
					return false;
			Avatar = a.Take(7).ToArray();
			return true;
		}

		public bool Unlimited(int now)
		{
			return UnlimitTime > now;
		}

		/// <summary>One energy point comes back every EnergyCooldown seconds up to MaxEnergy.</summary>
		public void Regen(int now)
		{
			while (Energy < MaxEnergy && now >= EnergyRestoreTime + EnergyCooldown)
			{
				Energy++;
				EnergyRestoreTime += EnergyCooldown;
			}
			if (Energy >= MaxEnergy)
				EnergyRestoreTime = now;
		}

		/// <summary>The profile after a game: prize, rating change, score points and one energy spent.</summary>
		public void GameOver(int prize, int rating, int points, int now)
		{
			Gold = Math.Max(0, Gold + prize);
			Rating = Math.Max(0, Rating + rating);
			Score += points;
			AdBonus = true;
			if (IsBot || Unlimited(now))
				return;
			Regen(now);
			Energy = Math.Max(0, Energy - 1);
		}
	}
}
