using System;
using System.Collections.Generic;
using LanteTra;
using LanteTra.DataProcess;
using Durak.UI;
using UnityEngine;

namespace Durak.Progress
{
	/// <summary>
	/// The logged-in player. Apply fills it from the player.GetState reply and from any later reply
	/// that carries profile fields under the same names; each change raises onStateChanged.
	/// </summary>
	public static class PlayerState
	{
		public static string userID;
		public static string name = string.Empty;
		public static int gold, diamond, rating, playerScore;
		public static int energy, maxEnergy, unlimitPrice;
		/// <summary>
		/// Server seconds: the last energy point came at energyRestoreTime, the next one comes
		/// energyCooldown seconds later; unlimited energy lasts until energyUnlimitTime.
		/// </summary>
		public static int energyRestoreTime, energyCooldown, energyUnlimitTime;
		/// <summary>
		/// The stakes jackpot now in play.
		/// </summary>
		public static int jackpot;

		/// <summary>
		/// {gender, body, face, mustache, hair, hat, other}: gender 0 is female, 1 male; 0 in any
		/// other slot means no item.
		/// </summary>
		public static int[] avatar = new int[7];
		public static Texture2D avatarTx;
		/// <summary>
		/// Owned avatar item ids by category (beard is the mustache section).
		/// </summary>
		public static List<int> hat = new List<int>(), hair = new List<int>(), face = new List<int>(),
			beard = new List<int>(), body = new List<int>(), other = new List<int>();

		/// <summary>
		/// Owned emoji ids; collection k (1-based) holds ids 5(k-1)+1..5k.
		/// </summary>
		public static int[] Emojies = new int[0];
		public static int activeEmojiCollection = 1;
		/// <summary>
		/// Owned phrase ids (see PhraseCollection).
		/// </summary>
		public static List<int> phrases = new List<int>();
		/// <summary>
		/// Phrases on the six quick-chat plates, kept by SlotManager in PlayerPrefs
		/// "activePhrases0".."activePhrases5"; the first collection until then.
		/// </summary>
		public static int[] activePhrases = LoadActivePhrases();
		/// <summary>
		/// Recent stakes winners, newest first: name and gold won.
		/// </summary>
		public static List<KeyValuePair<string, int>> LastWinners = new List<KeyValuePair<string, int>>();

		public static event Action onStateChanged, onNameChanged, onAvatarChanged;
		/// <summary>
		/// (jackpot won, gold now, score now), raised by the server's event "player.jackpotWin".
		/// </summary>
		public static event Action<int, int, int> onJackpotWin;

		static PlayerState()
		{
			EvensManager.RegisterHandler("player.jackpotWin", JackpotWin);
		}

		public static bool energyUnlimit
		{
			get { return energyUnlimitTime > LanteTra.Application.serverTime; }
		}

		/// <summary>
		/// Takes every profile field present in values; fields that are absent keep their value.
		/// </summary>
		public static void Apply(Dictionary<string, object> values)
		{
			object v;
			if (values.TryGetValue("userID", out v))
				userID = v.ToString();
			string oldName = name;
			if (values.TryGetValue("name", out v))
				name = v.ToString();
			gold = Int(values, "gold", gold);
			diamond = Int(values, "diamond", diamond);
			rating = Int(values, "rating", rating);
			playerScore = Int(values, "playerScore", playerScore);
			energy = Int(values, "energy", energy);
			maxEnergy = Int(values, "maxEnergy", maxEnergy);
			energyRestoreTime = Int(values, "energyRestoreTime", energyRestoreTime);
			energyCooldown = Int(values, "energyCooldown", energyCooldown);
			energyUnlimitTime = Int(values, "energyUnlimitTime", energyUnlimitTime);
			unlimitPrice = Int(values, "unlimitPrice", unlimitPrice);
			jackpot = Int(values, "jackpot", jackpot);
			activeEmojiCollection = Int(values, "activeEmojiCollection", activeEmojiCollection);
			if (values.TryGetValue("emojies", out v))
				Emojies = Ids(v).ToArray();
			if (values.TryGetValue("phrases", out v))
				phrases = Ids(v);
			if (values.TryGetValue("lastWinners", out v))
			{
				LastWinners = new List<KeyValuePair<string, int>>();
				foreach (Dictionary<string, object> w in (List<object>)v)
					LastWinners.Add(new KeyValuePair<string, int>(w["name"].ToString(), Int(w, "reward", 0)));
			}
			if (values.TryGetValue("avatar_items", out v))
				SetItems(v);
			if (values.TryGetValue("avatar", out v))
			{
				avatar = getAvatarArray(ulong.Parse(v.ToString()));
				ChangeAvatar();
			}
			if (name != oldName && onNameChanged != null)
				onNameChanged();
			Changed();
		}

		public static void SetName(string newName)
		{
			name = newName;
			if (onNameChanged != null)
				onNameChanged();
			Changed();
		}

		/// <summary>
		/// avatar is the packed ulong; avatarItems the owned items as JSON text
		/// {"hat":[ids],"hair":[..],"face":[..],"beard":[..],"body":[..],"other":[..]}.
		/// </summary>
		public static void SetAvatar(string avatar, string avatarItems)
		{
			PlayerState.avatar = getAvatarArray(ulong.Parse(avatar));
			SetItems(avatarItems);
			ChangeAvatar();
			Changed();
		}

		/// <summary>
		/// Rebuilds avatarTx from avatar.
		/// </summary>
		public static void ChangeAvatar()
		{
			Texture2D old = avatarTx;
			avatarTx = new AvatarTexture(avatar, 2).GetTexture();
			if (old != null)
				UnityEngine.Object.Destroy(old);
			if (onAvatarChanged != null)
				onAvatarChanged();
		}

		/// <summary>
		/// The avatar travels as a ulong with slot i in bits 8i..8i+7.
		/// </summary>
		public static int[] getAvatarArray(ulong packed)
		{
			var slots = new int[7];
			for (int i = 0; i < slots.Length; i++)
				slots[i] = (int)((packed >> (8 * i)) & 0xFF);
			return slots;
		}

		public static ulong getAvatarUlong(int[] slots)
		{
			ulong packed = 0;
			for (int i = 0; i < 7; i++)
				packed |= (ulong)(slots[i] & 0xFF) << (8 * i);
			return packed;
		}

		public static void SetGold(int value)
		{
			gold = value;
			Changed();
		}

		public static void AddGold(int value)
		{
			gold += value;
			Changed();
		}

		public static void AddDiamond(int value)
		{
			diamond += value;
			Changed();
		}

		public static void setUnlimitEndTime(int time)
		{
			energyUnlimitTime = time;
			Changed();
		}

		/// <summary>
		/// H:MM:SS from an hour up, else MM:SS; negative counts as 0.
		/// </summary>
		public static string secondsToFormatTime(int seconds)
		{
			TimeSpan t = TimeSpan.FromSeconds(Math.Max(seconds, 0));
			if (t.TotalHours >= 1)
				return string.Format("{0}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
			return string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds);
		}

		static void JackpotWin(Dictionary<string, object> values)
		{
			int won = Int(values, "jackpot", 0);
			gold = Int(values, "gold", gold);
			playerScore = Int(values, "playerScore", playerScore);
			Changed();
			if (onJackpotWin != null)
				onJackpotWin(won, gold, playerScore);
		}

		static void Changed()
		{
			if (onStateChanged != null)
				onStateChanged();
		}

		/// <summary>
		/// Items come as an object or as its JSON text.
		/// </summary>
		static void SetItems(object items)
		{
			var table = (items is string ? Json.Parse((string)items) : items) as Dictionary<string, object>;
			hat = ItemIds(table, "hat");
			hair = ItemIds(table, "hair");
			face = ItemIds(table, "face");
			beard = ItemIds(table, "beard");
			body = ItemIds(table, "body");
			other = ItemIds(table, "other");
		}

		static List<int> ItemIds(Dictionary<string, object> table, string category)
		{
			object list;
			return table.TryGetValue(category, out list) ? Ids(list) : new List<int>();
		}

		static List<int> Ids(object list)
		{
			var ids = new List<int>();
			foreach (object id in (List<object>)list)
				ids.Add(int.Parse(id.ToString()));
			return ids;
		}

		static int Int(Dictionary<string, object> values, string key, int current)
		{
			object v;
			return values.TryGetValue(key, out v) ? int.Parse(v.ToString()) : current;
		}

		static int[] LoadActivePhrases()
		{
			var ids = new int[6];
			for (int i = 0; i < ids.Length; i++)
				ids[i] = int.Parse(PlayerPrefs.GetString("activePhrases" + i, (i + 1).ToString()));
			return ids;
		}
	}
}
