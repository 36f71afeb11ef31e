/*
 * Handles client-side matchmaking for 1vs1 and 2vs2 games through a LobbyStatus state machine.
 * joinLobby1vs1 stores three UI callbacks and, only from None, asks the server to join. A reply
 * with table and players moves the lobby to InGame, stores the table id and players, and reports
 * the opponent; a lobby key means the search continues. Update, called by the owner while
 * searching, re-polls the matching endpoint. Cancel leaves the lobby, and once the lobby is InGame
 * StartGame1vs1 pushes a Table_Classic for the stored table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanteTra.Net.Request;
using UnityEngine;
using Durak.Environments;
using Durak.UI;

namespace Durak
{
	public enum LobbyStatus
	{
		None,
		Classic1vs1,
		Classic2vs2,
		InGame
	}

	public class Lobby
	{
		LobbyStatus _lobbyStatus;
		int startTime;
		int lastUpdateTime;
		int updateInterval = 5;
		int TableID;
		/// <summary>
		/// These callbacks are set in joinLobby1vs1 and invoked later by Cancel, callback1vs1 and
		/// StartGame1vs1 without null checks, so joinLobby1vs1 must run before those.
		/// </summary>
		System.Action StartSearchGame1vs1_callback;
		System.Action<String, String, UInt64> FindGame1vs1_callback;
		System.Action CancelSearchGame_callback;
		System.Action FindGame2vs2_callback;
		PlayersLobby[] Players;

		public Lobby()
		{
			_lobbyStatus = LobbyStatus.None;
			startTime = LanteTra.Application.localTime;
			lastUpdateTime = startTime;
		}

		public LobbyStatus Status{
			get{
				return _lobbyStatus;
			}
		}

		/// <summary>
		/// Resets the state locally without contacting the server. MainMenu calls it on each
		/// activation.
		/// </summary>
		public void Activate()
		{
			_lobbyStatus = LobbyStatus.None;
		}

		/// <summary>
		/// Assumes a two-player list. It returns 1 when the first entry is the current user and 0
		/// otherwise; for example, ids [me, other] give 1.
		/// </summary>
		public int getOpIndex1vs1(){
			int opIndex = 0;
			if (Players [0].id == Progress.PlayerState.userID) {
				opIndex = 1;
			}
			return opIndex;
		}

		/// <summary>
		/// Each entry must be a dictionary with id, name, rating and avatar, and avatar must parse
		/// as an unsigned 64-bit number. PlayersLobby is a struct, so the fields are written in
		/// place through the array index.
		/// </summary>
		void setPlayersInfo(List<object> players){
			Players = new PlayersLobby [players.Count];
			for (int i = 0; i < players.Count; i++) {
				Dictionary<string, object> player = players [i] as Dictionary<string, object>;
				Players [i].id = player ["id"].ToString ();
				Players [i].name = player ["name"].ToString ();
				Players [i].rating = player ["rating"].ToString ();
				Players [i].avatar = UInt64.Parse(player ["avatar"].ToString ());
				Debug.Log(i + "| id: " + Players [i].id + 
				           " name: " + Players [i].name + 
				           ", rating: " + Players [i].rating +
				           ", avatar: " + Players [i].avatar);
			}
		}

		public void joinLobby1vs1(System.Action startSearchGame, System.Action<String, String, UInt64> findGame, System.Action cancelSearchGame, GameType type = GameType.rating)
		{
			StartSearchGame1vs1_callback = startSearchGame;
			FindGame1vs1_callback = findGame;
			CancelSearchGame_callback = cancelSearchGame;
			// While already searching or in a game, a call only replaces the callbacks and sends
			// nothing.
			if (_lobbyStatus == LobbyStatus.None)
			{
				Debug.Log("type: " + type.ToString());
				Api.Execute("table.joinLobby1vs1", (ApiResponse res) =>
				{
					switch ((ApiErrorCodes)res.responceState)
					{
					case ApiErrorCodes.ok:
						if (res.json.ContainsKey("table") && res.json.ContainsKey("players"))
						{
							_lobbyStatus = LobbyStatus.InGame;
							TableID = int.Parse (res ["table"].ToString());
							List<object> playersInfo = res ["players"] as List<object>;
							setPlayersInfo(playersInfo);
							int indexOp = getOpIndex1vs1();
							FindGame1vs1_callback(Players[indexOp].name, Players[indexOp].rating, Players[indexOp].avatar);
						}

						// Both keys are checked on the same reply. If a lobby key accompanies a
						// match, the status ends as Classic1vs1 after the opponent was reported.
						if (res.json.ContainsKey("lobby"))
						{
							_lobbyStatus = LobbyStatus.Classic1vs1;
							StartSearchGame1vs1_callback();
						}
						break;
					// Each handled error calls the cancel callback so the caller can leave its
					// searching state. Response codes not listed are ignored.
					case ApiErrorCodes.account_NotEnoughtMoney:
						Debug.Log ("table.joinLobby1vs1 => Не достатоно денег");
						new NotGoldWindow ().AppendToRoot ();
						CancelSearchGame_callback();
						break;
					case ApiErrorCodes.account_NotEnoughtEnergy:
						Debug.Log ("table.joinLobby1vs1 => Не достатоно энергии");
						new EnergyWindow ().AppendToRoot ();
						CancelSearchGame_callback();
						break;
					case ApiErrorCodes.invaludRequest:
						Debug.Log ("table.joinLobby1vs1 => invaludRequest");
						Metrics.LogEvent("issue", new MetricEventParam("battle", "joinLobby1vs1_invaludRequest"));
						CancelSearchGame_callback();
						break;
					}
				},
				            new QueryParam("type", ((int)type).ToString()));
			}
		}
		
		/// <summary>
		/// The leave reply may instead carry a found match, which is handled like a join reply. A
		/// leave_lobby key returns the lobby to None, and a null reply changes nothing.
		/// </summary>
		public void Cancel()
		{
			Api.Execute("table.leaveLobby", (ApiResponse res) =>
			{
				if(res != null){
					if (res.json.ContainsKey("table") && res.json.ContainsKey("players"))
					{
						_lobbyStatus = LobbyStatus.InGame;
						TableID = int.Parse (res ["table"].ToString());
						List<object> playersInfo = res ["players"] as List<object>;
						setPlayersInfo(playersInfo);
						int indexOp = getOpIndex1vs1();
						FindGame1vs1_callback(Players[indexOp].name, Players[indexOp].rating, Players[indexOp].avatar);
					}
					if(res.json.ContainsKey("leave_lobby")){
						_lobbyStatus = LobbyStatus.None;
						CancelSearchGame_callback();
					}
				}
			}
			, new QueryParam("foo", "bar"));
		}

		/// <summary>
		/// Poll handler for Classic1vs1. A match is handled as in the join reply, but a lobby key
		/// only keeps the status and does not call the start-search callback again.
		/// </summary>
		public void callback1vs1(ApiResponse res){
			Debug.Log ("LOBBY1: update");
			if (res != null) {
				if (res.json.ContainsKey("table") && res.json.ContainsKey("players"))
				{
					_lobbyStatus = LobbyStatus.InGame;
					TableID = int.Parse (res ["table"].ToString());
					List<object> playersInfo = res ["players"] as List<object>;
					setPlayersInfo(playersInfo);
					int indexOp = getOpIndex1vs1();
					FindGame1vs1_callback(Players[indexOp].name, Players[indexOp].rating, Players[indexOp].avatar);
				}
				if (res.json.ContainsKey("lobby"))
				{
					_lobbyStatus = LobbyStatus.Classic1vs1;
				}
			}
		}

		/// <summary>
		/// Does nothing unless a match was stored. Otherwise it pushes the table environment for
		/// TableID and then invokes the cancel callback.
		/// </summary>
		public void StartGame1vs1(GameType game_type)
		{
			if (_lobbyStatus == LobbyStatus.InGame)
			{
				Metrics.LogEvent("battle", new MetricEventParam("start", game_type.ToString()));

				Table_Classic tableClassic = new Table_Classic (TableID, game_type);
				LanteTra.Environment.PushEnvironment(tableClassic);
				CancelSearchGame_callback();
			}
		}

		/// <summary>
		/// The 2vs2 poll only changes the status. No table id or player data is stored from its
		/// reply.
		/// </summary>
		public void callback2vs2(ApiResponse res){
			Debug.Log ("LOBBY2: update");
			if (res != null) {
				if (res.json.ContainsKey("table"))
				{
					_lobbyStatus = LobbyStatus.InGame;
				}
				if (res.json.ContainsKey("lobby"))
				{
					_lobbyStatus = LobbyStatus.Classic2vs2;
				}
			}
		}

		public void Update()
		{
			// The comparison is strict, so with an interval of 5 a poll goes out once at least 6
			// localTime units have passed. The timestamp advances even in states that send
			// nothing.
			if(LanteTra.Application.localTime - lastUpdateTime > updateInterval){
				switch(_lobbyStatus){
				case LobbyStatus.Classic1vs1:
					Api.Execute("table.joinLobby1vs1", callback1vs1, new QueryParam("foo", "bar"));
					break;
				case LobbyStatus.Classic2vs2:
					Api.Execute("table.joinLobby2vs2", callback2vs2, new QueryParam("foo", "bar"));
					break;
				default:
					break;
				}
				lastUpdateTime = LanteTra.Application.localTime;
			}
		}

		/// <summary>
		/// One player's lobby entry as parsed from the server reply, with rating kept as text.
		/// </summary>
		private struct PlayersLobby{
			public string id;
			public string name;
			public string rating;
			public UInt64 avatar;
		};

	}
}
