using UnityEngine;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using Durak.Table;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font.Font;
using Event = LanteTra.UI.Event;

namespace Durak.UI
{
	/// <summary>
	/// The GUI over the 3D card table: the seats, the deck counter, turn messages and role hints,
	/// the touch zone over the local hand, the tap on the 3D action button, the bomb timer, the
	/// phrase and emoji panels and the results window. The table calls it while it reads the
	/// definition and the events.
	/// </summary>
	public class GUI_Table_Classic : LanteTra.UI.GUI
	{
		public Table_Phrases Phrases;
		public Table_Emoji Emoji;
		public TableTimer tableTimer;

		Durak.Table.Table table;
		TablePlayerSlot[] slots = new TablePlayerSlot[0];
		/// <summary>
		/// User ids of opponent seats placed before the local seat was known; their opponent
		/// number counts from the local seat.
		/// </summary>
		string[] waiting = new string[0];
		int localSlot = -1;

		Font font;
		Atlas atlas;
		Label deckCounter, gameMessage, roleHint;
		Rect handZone;
		Element phrasesButton, emojiButton;

		public GUI_Table_Classic(LanteTra.Environment env) : base(env)
		{
			font = Font.Get("BlocExtCondC");
			atlas = Atlas.Get("game");
			// Under the deck, which Prefabs/TableGO places at the left middle of the screen.
			deckCounter = NewLabel(0.03f, "width:0.1sh;center:-0.2sh;top:0.55sh;", "LABEL: deck counter");
			gameMessage = NewLabel(0.05f, "width:100%;left:0sh;top:0.45sh;z-index:20;", "LABEL: game message");
			roleHint = NewLabel(0.025f, "width:100%;left:0sh;bottom:0.24sh;", "LABEL: role hint");
			gameMessage.Hide();
			rootNode.OnTap(TapActionButton);
		}

		Label NewLabel(float size, string style, string name)
		{
			return new Label(font, new Unit(size, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.Style(style + "color:#fff;").SetName(name).AppendTo(rootNode) as Label;
		}

		public void SetTable(Durak.Table.Table table)
		{
			this.table = table;
		}

		public void SetPlayerCount(int count)
		{
			slots = new TablePlayerSlot[count];
			waiting = new string[count];
			localSlot = -1;
		}

		/// <summary>
		/// The seat widget, made on first use; the table player keeps it as its holder.
		/// </summary>
		TablePlayerSlot Slot(int slot)
		{
			if (slots[slot] == null)
			{
				slots[slot] = new TablePlayerSlot(table, rootNode, slot);
				table.GetPlayer(slot).holder = slots[slot];
			}
			return slots[slot];
		}

		/// <summary>
		/// Opponents are numbered clockwise from the local seat, as SetTableGO places their
		/// cards (with no local seat, seat i is opponent i + 1).
		/// </summary>
		int OpponentNumber(int slot)
		{
			int number = slot - localSlot;
			return number < 0 ? number + slots.Length : number;
		}

		public void SetPlacePlayer(int slot, string userId, bool current)
		{
			TablePlayerSlot seat = Slot(slot);
			waiting[slot] = null;
			if (current)
			{
				localSlot = slot;
				seat.SetCurrentPlayer(userId);
				SetTableProperty();
			}
			else if (localSlot != -1)
				seat.SetPlayer(userId, OpponentNumber(slot));
			else
				waiting[slot] = userId;
		}

		public void ClearPlace(int slot)
		{
			waiting[slot] = null;
			Slot(slot).SetEmpty();
		}

		/// <summary>
		/// Lays out the opponent seats that waited for the local seat.
		/// </summary>
		public void SetTableProperty()
		{
			for (int i = 0; i < waiting.Length; i++)
				if (waiting[i] != null)
				{
					slots[i].SetPlayer(waiting[i], OpponentNumber(i));
					waiting[i] = null;
				}
		}

		/// <summary>
		/// 1 for the local seat, 2 to 4 for the opponents, 0 for a user not at the table.
		/// </summary>
		public int getPlayerSlotPosition(string userId)
		{
			foreach (TablePlayerSlot seat in slots)
				if (seat != null && seat.PlayerID != null && seat.PlayerID == userId)
					return seat.current_player ? 1 : seat.opponentSlot + 1;
			return 0;
		}

		public void changeDefenderPlayer(int index)
		{
			for (int i = 0; i < slots.Length; i++)
				if (slots[i] != null && slots[i].PlayerID != null)
				{
					if (i == index)
						slots[i].activateDefSlot();
					else
						slots[i].deactivateDefSlot();
				}
		}

		public void ShowPlayerMessage(int player, int message)
		{
			table.GetPlayer(player).holder.ShowPlayerMessage(message);
		}

		public void updateDeckCounter(int count)
		{
			deckCounter.SetText(count.ToString());
		}

		/// <summary>
		/// 1: the local player attacks, 0: the local player defends. The message stays until
		/// FadeGameMessage.
		/// </summary>
		public void ShowGameMessage(int message)
		{
			gameMessage.SetText(Localization.GetString(message == 1 ? "table.attack" : "table.defend"));
			gameMessage.FadeIn(0.3f);
		}

		public void FadeGameMessage()
		{
			if (gameMessage.realVisible)
				gameMessage.FadeOut(0.3f);
		}

		public void SetPlayerAttacker()
		{
			roleHint.SetText(Localization.GetString("table.attack"));
		}

		public void SetPlayerDeffender()
		{
			roleHint.SetText(Localization.GetString("table.defend"));
		}

		public void SetPlayerSecondAttacker()
		{
			roleHint.SetText(Localization.GetString("table.second_attack"));
		}

		public void SetPlayerNothing()
		{
			roleHint.SetText(string.Empty);
		}

		/// <summary>
		/// Builds the game's widgets: the timer, the phrase and emoji panels with their buttons,
		/// and the touch zone over the hand, where a finger going down starts the table's card
		/// pick and drag. The zone lies above the local seat's avatar, which covers the leftmost
		/// cards, and under the panels.
		/// </summary>
		public void StartGame()
		{
			tableTimer = new TableTimer(table);
			Phrases = new Table_Phrases();
			Emoji = new Table_Emoji();

			handZone = new Rect().Style("width:100%;height:0.23sh;left:0sh;bottom:0sh;z-index:10;")
				.SetName("HandZone").AppendTo(rootNode) as Rect;
			handZone.OnFingerDown((s, e) => table.touchPlayerCards(e));

			phrasesButton = new TexturedRect().SetSprite(atlas["phrases_button"], SpriteSetMode.textureAndSize)
				.Style("left:0.02sh;bottom:0.3sh;z-index:25;").SetName("PhrasesButton").AppendTo(rootNode)
				.OnTap((s, e) =>
				{
					if (Emoji.isOpen)
						Emoji.OpenOrClose();
					Phrases.OpenOrClose();
				});
			emojiButton = new TexturedRect().SetSprite(atlas["emoji_button"], SpriteSetMode.textureAndSize)
				.Style("left:0.12sh;bottom:0.3sh;z-index:25;").SetName("EmojiButton").AppendTo(rootNode)
				.OnTap((s, e) =>
				{
					Phrases.Hide();
					Emoji.OpenOrClose();
				});
		}

		public void RemoveGame()
		{
			if (tableTimer == null)
				return;
			tableTimer.Remove();
			Phrases.Panel.Remove();
			Emoji.Remove();
			handZone.Remove();
			phrasesButton.Remove();
			emojiButton.Remove();
			tableTimer = null;
			gameMessage.Hide();
			roleHint.SetText(string.Empty);
		}

		public void ShowEndGameResult(int prize, int rating, GameEndingStatus status)
		{
			new Table_GameEnded(table, status, prize, 0, rating);
		}

		/// <summary>
		/// A tap anywhere reaches the root. When its ray meets the 3D action button (a disc of the
		/// button's scale around its centre, facing the camera), the button's current frame picks
		/// the move: "done" while attacking, "take" while defending or when the defender takes.
		/// </summary>
		void TapActionButton(Element sender, Event e)
		{
			if (table == null || table.AButton == null || !table.gameInProgress)
				return;
			ActionButton button = table.AButton;
			Camera camera = camera3d.unityCamera;
			Vector2 point = e.touchState.position;
			Ray ray = camera.ScreenPointToRay(new Vector3(point.x, Screen.height - point.y, 0));
			float distance;
			new Plane(camera.transform.forward, button.position).Raycast(ray, out distance);
			if ((ray.GetPoint(distance) - button.position).magnitude > button.scale.x * 0.5f)
				return;
			switch (button.status)
			{
				case AButtonStatus.Attack:
					table.Action_Passing();
					break;
				case AButtonStatus.Defense:
				case AButtonStatus.PickupReady:
					table.Action_PickUpCards();
					break;
			}
		}
	}
}
