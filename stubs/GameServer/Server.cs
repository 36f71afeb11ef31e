// Stand-in for the game server: HTTP on 127.0.0.1, the reply envelope and the dispatch of `cmd`.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace GameServer
{
	public partial class Server
	{
		// LanteTra.Net.Request.ApiErrorCodes; 2 is the client's "authorization failed".
		public const int ok = 0, invaludRequest = 1, authFailed = 2, notEnoughtMoney = 10, notEnoughtGold = 11, notEnoughtEnergy = 12, tableNotFound = 50;

		readonly ServerSettings settings;
		readonly object sync = new object();
		readonly Random rng;
		readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
		readonly Dictionary<string, Player> accounts = new Dictionary<string, Player>();
		static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		HttpListener listener;

		public int Port { get; private set; }

		public Server(ServerSettings settings)
		{
			this.settings = settings;
			rng = new Random(settings.Seed);
			Port = settings.Port;
		}

		static double Clock { get { return (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds; } }
		static int Now { get { return (int)Clock; } }

		/// <summary>Port 0 takes a free one; Port tells which.</summary>
		public void Start()
		{
			if (Port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				Port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			listener.Start();
			var l = listener;
			Task.Run(async () =>
			{
				while (l.IsListening)
				{
					HttpListenerContext context;
					try { context = await l.GetContextAsync(); }
					catch { return; }
					_ = Task.Run(() => Serve(context));
				}
			});
		}

		public void Stop()
		{
			if (listener != null)
				listener.Close();
			listener = null;
		}

		void Serve(HttpListenerContext context)
		{
			Dictionary<string, object> result;
			List<object> events = null;
			try
			{
				NameValueCollection q = HttpUtility.ParseQueryString(context.Request.Url.Query);
				lock (sync)
				{
					result = Dispatch(q);
					Player p;
					if (players.TryGetValue(q["client"] ?? "", out p) && p.Events.Count > 0)
					{
						events = p.Events;
						p.Events = new List<object>();
					}
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				result = Res(invaludRequest);
			}
			var reply = new Dictionary<string, object> { ["result"] = result, ["srv"] = new Dictionary<string, object> { ["ts"] = Now } };
			if (events != null)
				reply["events"] = events;
			var body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply, json));
			try
			{
				context.Response.StatusCode = 200;
				context.Response.ContentType = "application/json; charset=utf-8";
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
			catch (Exception) { }
		}

		Dictionary<string, object> Dispatch(NameValueCollection q)
		{
			string cmd = q["cmd"];
			if (cmd == "system.Auth")
				return Auth("device", q["device"]);
			if (cmd == "system.AuthVK")
				return AuthVK(q["viewer_id"], q["auth_key"]);
			Player p;
			if (!players.TryGetValue(q["client"] ?? "", out p))
				return Res(invaludRequest);
			p.Regen(Now);
			switch (cmd)
			{
			case "system.Ping": return Res(ok);
			case "player.GetState": return GetState(p);
			case "player.SetPlayerName": return SetPlayerName(p, q["name"], q["gender"]);
			case "player.ChangePlayerName": return ChangePlayerName(p, q["name"]);
			case "player.changeAvatar": return ChangeAvatar(p, q["avatar"]);
			case "player.buyUnlimitEnergy24h": return BuyUnlimitEnergy(p);
			case "player.getAfterGameBonusForAdvert": return AdvertBonus(p);
			case "player.storeBuy": return Res(invaludRequest); // the store is unpaid: no receipt is ever valid
			case "player.openChest": return OpenChest(p, q["type"]);
			case "player.buyPhrase": return BuyPhrase(p, Int(q, "id"));
			case "player.buyEmojiCollection": return BuyEmojiCollection(p, Int(q, "id"));
			case "table.joinLobby1vs1": return JoinLobby(p, q["type"]);
			case "table.leaveLobby": return LeaveLobby(p);
			}
			if (cmd == null || !cmd.StartsWith("table."))
				return Res(invaludRequest);
			return p.Table == null ? Res(tableNotFound) : TableCommand(p, p.Table, cmd, q);
		}

		static int Int(NameValueCollection q, string key, int absent = -1)
		{
			int v;
			return int.TryParse(q[key], out v) ? v : absent;
		}

		/// <summary>A result with its code and the given name/value pairs.</summary>
		static Dictionary<string, object> Res(int res, params object[] pairs)
		{
			var r = new Dictionary<string, object> { ["res"] = res };
			for (int i = 0; i + 1 < pairs.Length; i += 2)
				r[(string)pairs[i]] = pairs[i + 1];
			return r;
		}
	}
}
