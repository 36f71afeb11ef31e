// Stand-in for the game server: the 1-vs-1 lobby (matching with a bot) and the table commands.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		const int ratingGame = 1; // Durak.GameType.rating
		int lastTableId;

		/// <summary>
		/// With `type` the player joins the queue, or gets back the running game he still sits at; without it (the
		/// client's poll) a player who has waited in the queue for the match delay gets a table with a bot.
		/// </summary>
		Dictionary<string, object> JoinLobby(Player p, string type)
		{
			if (type == null)
			{
				if (p.InLobby && Clock - p.InLobbySince >= settings.MatchDelay)
				{
					p.InLobby = false;
					lastTableId++;
					p.Table = new Table(lastTableId, p, Player.Bot(lastTableId, p, rng), settings, OnGameEnded);
				}
				return p.Table != null && p.Table.State == Table.WaitConfirm ? Match(p.Table) : Res(ok);
			}
			if (type != ratingGame.ToString())
				return Res(invaludRequest);
			if (p.Table != null && p.Table.State == Table.InProgress)
				return Match(p.Table);
			LeaveTable(p);
			if (p.Gold < settings.Bet)
				return Res(notEnoughtMoney);
			if (p.Energy < 1 && !p.Unlimited(Now))
				return Res(notEnoughtEnergy);
			p.InLobby = true;
			p.InLobbySince = Clock;
			return Res(ok, "lobby", 1);
		}

		/// <summary>Leaving races with a match: a table already found is answered instead.</summary>
		Dictionary<string, object> LeaveLobby(Player p)
		{
			if (!p.InLobby && p.Table != null && p.Table.State == Table.WaitConfirm)
				return Match(p.Table);
			p.InLobby = false;
			return Res(ok, "leave_lobby", 1);
		}

		static Dictionary<string, object> Match(Table t)
		{
			return Res(ok, "table", t.Id, "players", t.Seats.Select(s => (object)new Dictionary<string, object>
			{
				["id"] = s.Id, ["name"] = s.Name, ["rating"] = s.Rating, ["avatar"] = s.AvatarString
			}).ToList());
		}

		/// <summary>Leaving a running game loses it.</summary>
		void LeaveTable(Player p)
		{
			if (p.Table != null)
				p.Table.Forfeit(p.Table.SeatOf(p), Clock);
			p.Table = null;
		}

		Dictionary<string, object> TableCommand(Player p, Table t, string cmd, NameValueCollection q)
		{
			int seat = t.SeatOf(p);
			switch (cmd)
			{
			case "table.Connect":
				return Int(q, "table") == t.Id ? Res(ok, "table", t.Definition(seat)) : Res(tableNotFound);
			case "table.Action":
				t.Tick(Clock);
				int e = t.Act(seat, Int(q, "action"), Int(q, "card"), Int(q, "index"), Int(q, "slot"), Clock);
				if (e < 0)
					return Res(invaludRequest);
				t.Tick(Clock);
				var r = Res(ok, "events", t.EventsFor(seat, Int(q, "lastEvent", 0)));
				if (e > 0)
					r["actionEvent"] = e;
				return r;
			case "table.Synch":
				t.Tick(Clock);
				return Res(ok, "events", t.EventsFor(seat, Int(q, "lastEvent", 0)));
			case "table.Leave":
				LeaveTable(p);
				return Res(ok);
			case "table.SayPhrase":
				return Res(t.Chat(p, Table.PlayerSayPhrase, "phrase_id", Int(q, "id"), p.Phrases) ? ok : invaludRequest);
			case "table.CallEmoji":
				return Res(t.Chat(p, Table.PlayerCallEmoji, "emoji_id", Int(q, "id"), p.Emojies) ? ok : invaludRequest);
			}
			return Res(invaludRequest);
		}
	}
}
