// Stand-in for the game server: login and the profile commands (name, avatar, energy, chests, purchases).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace GameServer
{
	public partial class Server
	{
		// Chest type → price in gold, price in crystals, number of prizes, prize scale.
		static readonly Dictionary<string, int[]> chests = new Dictionary<string, int[]>
		{
			["luckychest"] = new[] { 100, 0, 2, 1 }, ["bombardier"] = new[] { 0, 10, 3, 2 },
			["beautiful"] = new[] { 0, 30, 4, 4 }, ["dayOffer"] = new[] { 0, 50, 6, 6 }
		};
		int jackpot;
		readonly List<KeyValuePair<string, int>> lastWinners = new List<KeyValuePair<string, int>>();

		/// <summary>Logs in, or creates, the player of a login kind ("device", "vk") and id.</summary>
		Dictionary<string, object> Auth(string kind, string id)
		{
			if (string.IsNullOrEmpty(id))
				return Res(authFailed);
			Player p;
			if (!accounts.TryGetValue(kind + ":" + id, out p))
			{
				p = new Player("u" + (players.Count + 1), (uint)rng.Next(1, int.MaxValue), settings, Now);
				players[p.Id] = p;
				accounts[kind + ":" + id] = p;
			}
			return Res(ok, "accid", p.Id, "key", p.Key);
		}

		/// <summary>VK login keyed by viewer_id; the auth_key signature can't be checked offline, so only its presence is.</summary>
		Dictionary<string, object> AuthVK(string viewerId, string authKey)
		{
			return string.IsNullOrEmpty(authKey) ? Res(authFailed) : Auth("vk", viewerId);
		}

		Dictionary<string, object> GetState(Player p)
		{
			return Res(ok, "userID", p.Id, "name", p.Name, "gender", p.Avatar[0], "gold", p.Gold, "diamond", p.Diamond,
				"rating", p.Rating, "playerScore", p.Score, "energy", p.Energy, "maxEnergy", p.MaxEnergy,
				"energyRestoreTime", p.EnergyRestoreTime, "energyCooldown", p.EnergyCooldown, "energyUnlimitTime", p.UnlimitTime,
				"unlimitPrice", settings.UnlimitPrice, "avatar", p.AvatarString, "avatar_items", p.Items,
				"emojies", p.Emojies, "activeEmojiCollection", 1, "phrases", p.Phrases,
				"lastWinners", lastWinners.Select(w => (object)new Dictionary<string, object> { ["name"] = w.Key, ["reward"] = w.Value }).ToList(),
				"jackpot", jackpot);
		}

		/// <summary>The client's own rule (MainMenuGUI, AvatarSubsection): a Latin or Cyrillic letter, then 1..15 letters, digits, '-', '_' or '.'.</summary>
		static bool ValidName(string name)
		{
			return name != null && Regex.IsMatch(name, @"^[a-zA-ZА-яЁё][a-zA-ZА-яЁё0-9-_\.]{1,15}$");
		}

		/// <summary>The first-run name and gender, free; avatar_items goes as JSON text (the client reads it as a string).</summary>
		Dictionary<string, object> SetPlayerName(Player p, string name, string gender)
		{
			bool male;
			if (p.Name != "" || !bool.TryParse(gender, out male))
				return Res(invaludRequest);
			if (!ValidName(name))
				return Res(ok, "answer", "incorrect_format");
			p.Name = name;
			p.SetGender(male);
			return Res(ok, "answer", "succes", "name", p.Name, "avatar", p.AvatarString, "avatar_items", JsonSerializer.Serialize(p.Items));
		}

		Dictionary<string, object> ChangePlayerName(Player p, string name)
		{
			if (!ValidName(name))
				return Res(ok, "answer", "incorrect_format");
			if (p.Diamond < settings.RenamePrice)
				return Res(notEnoughtGold);
			p.Diamond -= settings.RenamePrice;
			p.Name = name;
			return Res(ok, "answer", "succes", "name", p.Name, "diamond", p.Diamond);
		}

		Dictionary<string, object> ChangeAvatar(Player p, string avatar)
		{
			ulong packed;
			return Res(ulong.TryParse(avatar, out packed) && p.SetAvatar(packed) ? ok : invaludRequest);
		}

		Dictionary<string, object> BuyUnlimitEnergy(Player p)
		{
			if (p.Unlimited(Now))
				return Res(invaludRequest);
			if (p.Diamond < settings.UnlimitPrice)
				return Res(notEnoughtGold);
			p.Diamond -= settings.UnlimitPrice;
			p.UnlimitTime = Now + 86400;
			return Res(ok, "unlimitEndTime", p.UnlimitTime, "diamond", p.Diamond);
		}

		/// <summary>+5 gold for a watched advert, once per finished game.</summary>
		Dictionary<string, object> AdvertBonus(Player p)
		{
			if (!p.AdBonus)
				return Res(invaludRequest);
			p.AdBonus = false;
			p.Gold += 5;
			return Res(ok, "gold", p.Gold);
		}

		/// <summary>Prizes are "gold_N" or "diamond_N", credited at once.</summary>
		Dictionary<string, object> OpenChest(Player p, string type)
		{
			int[] chest;
			if (type == null || !chests.TryGetValue(type, out chest))
				return Res(invaludRequest);
			if (p.Gold < chest[0])
				return Res(notEnoughtMoney);
			if (p.Diamond < chest[1])
				return Res(notEnoughtGold);
			p.Gold -= chest[0];
			p.Diamond -= chest[1];
			var prizes = new List<string>();
			for (int i = 0; i < chest[2]; i++)
			{
				if (rng.Next(10) < 7)
				{
					int gold = rng.Next(1, 6) * 10 * chest[3];
					p.Gold += gold;
					prizes.Add("gold_" + gold);
				}
				else
				{
					int diamond = rng.Next(1, 4) * chest[3];
					p.Diamond += diamond;
					prizes.Add("diamond_" + diamond);
				}
			}
			return Res(ok, "prizes", prizes, "gold", p.Gold, "diamond", p.Diamond);
		}

		/// <summary>Phrase collection k (1-based) holds the phrase ids 6k-5..6k.</summary>
		Dictionary<string, object> BuyPhrase(Player p, int id)
		{
			var ids = Enumerable.Range(6 * id - 5, 6).ToList();
			if (id < 1 || id > settings.PhrasePrices.Length || ids.All(p.Phrases.Contains))
				return Res(invaludRequest);
			if (p.Diamond < settings.PhrasePrices[id - 1])
				return Res(notEnoughtGold);
			p.Diamond -= settings.PhrasePrices[id - 1];
			p.Phrases = p.Phrases.Union(ids).OrderBy(e => e).ToList();
			return Res(ok, "phrases", p.Phrases, "diamond", p.Diamond);
		}

		/// <summary>Collection k (1-based) holds the emoji ids 5k-4..5k.</summary>
		Dictionary<string, object> BuyEmojiCollection(Player p, int id)
		{
			var ids = Enumerable.Range(5 * id - 4, 5).ToList();
			if (id < 1 || id > settings.EmojiCollections || ids.All(p.Emojies.Contains))
				return Res(invaludRequest);
			if (p.Diamond < settings.EmojiPrice)
				return Res(notEnoughtGold);
			p.Diamond -= settings.EmojiPrice;
			p.Emojies = p.Emojies.Union(ids).OrderBy(e => e).ToList();
			return Res(ok, "emojies", p.Emojies, "diamond", p.Diamond);
		}

		/// <summary>
		/// A finished game grows the jackpot, then wins it with a chance of one in JackpotOdds: its human
		/// player gets the gold, is listed among the last winners and is pushed player.jackpotWin.
		/// </summary>
		void OnGameEnded(Table table)
		{
			jackpot += settings.Bet / 10;
			if (rng.Next(settings.JackpotOdds) != 0)
				return;
			foreach (Player p in table.Seats.Where(s => !s.IsBot))
			{
				p.Gold += jackpot;
				p.Events.Add(new Dictionary<string, object> { ["type"] = "player.jackpotWin", ["jackpot"] = jackpot, ["gold"] = p.Gold, ["playerScore"] = p.Score });
				lastWinners.Insert(0, new KeyValuePair<string, int>(p.Name, jackpot));
			}
			if (lastWinners.Count > 10)
				lastWinners.RemoveRange(10, lastWinners.Count - 10);
			jackpot = 0;
		}
	}
}
