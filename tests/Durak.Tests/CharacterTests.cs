using System.Collections.Generic;
using System.IO;
using Durak.Environments;
using Durak.Progress;
using Durak.UI;
using Durak.UI.Sections.Character;
using Durak.UI.Windows;
using LanteTra.UI;
using UnityEngine;
using Xunit;
using L = LanteTra.Localization;

namespace Durak.Tests
{
	/// <summary>The character page: the avatar, the rename, the emoji collections, the phrases.</summary>
	public class CharacterTests
	{
		[Fact]
		public void An_avatar_item_shows_at_once_and_is_sent_on_leaving_the_page() { Isolated.Run(typeof(CharacterTests), nameof(Avatar)); }

		[Fact]
		public void The_avatar_is_sent_packed_10_s_after_the_last_tap() { Isolated.Run(typeof(CharacterTests), nameof(AvatarRules)); }

		[Fact]
		public void The_pencil_renames_for_crystals() { Isolated.Run(typeof(CharacterTests), nameof(Rename)); }

		[Fact]
		public void A_wrong_name_or_too_few_crystals_keep_the_name() { Isolated.Run(typeof(CharacterTests), nameof(RenameRefused)); }

		[Fact]
		public void A_bought_emoji_collection_is_made_active_and_a_locked_one_refuses() { Isolated.Run(typeof(CharacterTests), nameof(Emoji)); }

		[Fact]
		public void An_emoji_collection_opens_only_whole_and_keeps_its_fifth_emoji() { Isolated.Run(typeof(CharacterTests), nameof(EmojiOwnership)); }

		[Fact]
		public void A_bought_phrase_in_a_slot_is_kept_and_offered_at_the_table() { Isolated.Run(typeof(CharacterTests), nameof(Phrases)); }

		[Fact]
		public void The_slots_are_saved_and_loaded_at_the_next_launch()
		{
			// The second launch takes the first one's prefs, and deletes them at its end.
			Isolated.Run(typeof(CharacterTests), nameof(SaveSlots));
			Isolated.Run(typeof(CharacterTests), nameof(LoadSlots));
		}

		/// <summary>
		/// SaveSlots writes to this path and LoadSlots opens the Game on it, so both must compute
		/// the same file name; LoadSlots' Game deletes it in Dispose.
		/// </summary>
		static string Copy { get { return Path.Combine(Path.GetTempPath(), "character-slots-" + System.Environment.ProcessId + ".prefs"); } }

		/// <summary>A new player's menu, then the character page and the tab.</summary>
		static void Open(Game game, string tab = null, bool comingSoon = true)
		{
			// Menu goes through the new player's name and avatar, and closes the coming-soon
			// window only when comingSoon is true; it waits until no Window is open.
			game.Menu(comingSoon);
			game.Tap(() => game.Named("buttonIconHolder 1"), "the character button");
			// The page index changes only once the slider has moved to the character page, so taps
			// on the tab or items wait for it.
			game.WaitFor(() => MainMenu.current.mainMenuGUI.MainMenuSlider.curentPageIndex == 1, 3, "the character page");
			if (tab != null)
				game.Tap(() => game.Named(tab), tab);
		}

		// The top-left uv tells the sprites apart.
		static Vector2 Uv(Element e) { return e.gameObject.GetComponent<MeshFilter>().sharedMesh.uv[0]; }

		/// <summary>
		/// Gives the same left and top corner as Uv(Element), so an atlas sprite and a laid-out
		/// element can be compared directly.
		/// </summary>
		static Vector2 Uv(AtlasSprite s) { return new Vector2(s.uv.left, s.uv.top); }

		static void NewName(Game game, string name)
		{
			game.Tap(() => game.Named("Rename Button"), "the pencil");
			// Ten backspaces clear the current name first, e.g. the six letters of "Tester",
			// before the new name is typed; return submits it.
			game.host.Type(new string('\b', 10) + name);
			game.host.Key("return");
		}

		/// <summary>Whether e is the element outer or an element of that name, or lies within it.</summary>
		static bool Inside(Element e, object outer)
		{
			// Walks up the parent chain, comparing each element by reference to outer, or its name
			// to outer when outer is a string.
			for (; e != null; e = e.parentNode)
				if (e == outer || Equals(e.name, outer))
					return true;
			return false;
		}

		/// <summary>Waits for the message window of the key and closes it with its OK.</summary>
		static void Message(Game game, string key)
		{
			Element window = null;
			// The label is found by its translated text, so the wait matches only the window
			// showing this key's message.
			game.WaitFor(() => (window = game.Find<Label>(l => l.name == "message_text" && l.text == L.GetString(key))) != null, 3, "the window of " + key);
			// Climbs from the text label to the window that holds it, so the OK tapped next
			// belongs to this window and not another one on screen.
			while (!(window is MessageWindow))
				window = window.parentNode;
			game.Tap(() => game.Find<Element>(b => b.name == "Button button.ok" && Inside(b, window)), "the window's OK");
			game.WaitFor(() => window.removed, 2, "the window to close");
		}

		static void Avatar()
		{
			using (Game game = new Game())
			{
				Open(game);
				Texture2D look = PlayerState.avatarTx;
				// The fifth hat sits on the next page of items, behind the right arrow.
				game.Tap(() => game.Find<RightWoodButton>(), "the right arrow");
				game.Tap(() => game.Named("hat_male_5"), "the fifth hat");
				// Index 5 of the unpacked avatar is the hat; the new texture is built at once,
				// before anything is sent to the server.
				Assert.Equal(5, PlayerState.avatar[5]);
				Assert.NotSame(look, PlayerState.avatarTx);
				game.Tap(() => game.Find<LeftWoodButton>(), "the left arrow");
				game.Tap(() => game.Named("hat_male_2"), "the second hat");
				game.Tap(() => game.Named("SectionButtonBack 2"), "the hair section");
				game.Tap(() => game.Named("hair_male_3"), "the third hair");
				Assert.Equal(new[] { 1, 1, 1, 0, 3, 2, 0 }, PlayerState.avatar);
				// Until the page is left, the server still holds the earlier packed value.
				Assert.NotEqual(PlayerState.getAvatarUlong(PlayerState.avatar).ToString(), game.State()["avatar"]);
				// Leaving the character page through the play button is what sends the avatar.
				game.Tap(() => game.Named("buttonIconHolder 2"), "the play button");
				game.WaitFor(() => PlayerState.getAvatarUlong(PlayerState.avatar).ToString() == (string)game.State()["avatar"], 3, "the server to take the avatar");
			}
		}

		static void AvatarRules()
		{
			using (Game game = new Game())
			{
				Open(game);
				// The server's look of a new man, unpacked: gender, body, face, mustache, hair, hat, other.
				Assert.Equal(new[] { 1, 1, 1, 0, 1, 0, 0 }, PlayerState.avatar);
				game.Tap(() => game.Named("SectionButtonBack 3"), "the face section");
				game.Tap(() => game.Named("face_male_3"), "the third face");
				// The face section has no "none" slot: its first item keeps the plain back.
				Assert.Equal(Uv(game.Named("face_male_2")), Uv(game.Named("face_male_1")));
				Assert.NotEqual(Uv(game.Named("face_male_3")), Uv(game.Named("face_male_1")));
				game.Tap(() => game.Named("SectionButtonBack 4"), "the mustache section");
				game.Tap(() => game.Named("mustache_male_2"), "the second mustache");
				game.Tap(() => game.Named("SectionButtonBack 6"), "the other section");
				game.Tap(() => game.Named("other_male_2"), "the second other");
				string packed = PlayerState.getAvatarUlong(PlayerState.avatar).ToString();
				// With real time off, Wait advances only simulated time, so 9.5 s and 10.5 s fall
				// on either side of the 10 s send delay.
				game.host.realTime = false;
				game.host.Wait(9.5f);
				Assert.NotEqual(packed, game.State()["avatar"]);
				game.host.Wait(1f);
				// The server unpacks it, checks each item is owned and packs it again.
				Assert.Equal(packed, game.State()["avatar"]);
				// Unpacking the server's value gives face 3, mustache 2 and other 2, with gender,
				// body, hair and hat left at their starting values.
				Assert.Equal(new[] { 1, 1, 3, 2, 1, 0, 2 }, PlayerState.getAvatarArray(ulong.Parse(packed)));
			}
		}

		static void Rename()
		{
			using (Game game = new Game())
			{
				Open(game);
				NewName(game, "Ivan");
				game.Tap(() => game.Named("Button button.ok"), "the confirm OK");
				game.WaitFor(() => PlayerState.name == "Ivan", 3, "the new name");
				Assert.Equal("Ivan", game.Find<InputField>(f => Inside(f, "Name Back")).value);
				Assert.Equal("Ivan", game.State()["name"]);
				Assert.Equal("40", game.State()["diamond"].ToString());
			}
		}

		static void RenameRefused()
		{
			// With only 5 crystals the rename can't be paid for.
			using (Game game = new Game(s => s.StartDiamond = 5))
			{
				Open(game);
				InputField field = game.Find<InputField>(f => Inside(f, "Name Back"));
				foreach (string name in new[] { "9lives", "Ivan" })
				{
					NewName(game, name);
					// A name of the wrong format is refused on return, before any confirm window;
					// only the well-formed name reaches the confirm OK.
					if (name == "Ivan")
						game.Tap(() => game.Named("Button button.ok"), "the confirm OK");
					// "9lives" gives the format message; "Ivan" gets past the confirm and then
					// hits the crystal shortage.
					Message(game, name == "Ivan" ? "window.notcrystal.text" : "message.incorrect_format_name");
					// After each refusal the field is back to the name given in ToMenu.
					Assert.Equal("Tester", field.value);
				}
				Assert.Equal("Tester", game.State()["name"]);
			}
		}

		static Element Row(Game game, int collection)
		{
			// The row is the parent of the label showing the collection's translated title; null
			// while no such label is visible.
			Label label = game.Find<Label>(l => l.name == "phraseLabel" && l.text == L.GetString("emodji.collection." + collection));
			return label == null ? null : label.parentNode;
		}

		static void Emoji()
		{
			using (Game game = new Game())
			{
				Open(game, "SubsectionButton 1");
				game.Tap(() => game.Named("EmojiLocked 3"), "a locked collection");
				Message(game, "message.emoji.blockedcollection.message");
				game.Tap(() => game.Find<Element>(b => b.name == "BuyButton" && Inside(b, "EmojiLocked 2")), "the second collection's price");
				// A bought collection's row becomes an EmojiRadio, which is what the wait checks.
				game.WaitFor(() => Row(game, 2) is EmojiRadio, 3, "the second collection bought");
				Assert.Equal("35", game.State()["diamond"].ToString());
				game.Tap(() => Row(game, 2), "the second collection");
				Assert.Equal(2, PlayerState.activeEmojiCollection);
			}
		}

		static void EmojiOwnership()
		{
			using (Game game = new Game())
			{
				Open(game, "SubsectionButton 1");
				// Collection 2 whole, of 3 only the fifth emoji.
				game.Find<EmojiSlotManager>().Remove();
				// The new manager is built from the owned emoji ids: 6 to 10 in full, and only 15
				// of the next collection; one frame lays it out.
				new EmojiSlotManager(new[] { 6, 7, 8, 9, 10, 15 }).AppendTo(game.Find<EmojiSubsection>());
				game.host.Frame();
				var third = new List<Element>();
				Row(game, 3).EachChildren(e => { if (e is EmojiSlot) third.Add(e); });
				// Collection 3's fifth slot shows sprite 15 and its first shows 11, whether owned
				// or not.
				Assert.Equal(Uv(Atlas.Get("emodji_icons")["15"]), Uv(third[4]));
				Assert.Equal(Uv(Atlas.Get("emodji_icons")["11"]), Uv(third[0]));
				// Ownership shows only in the tint: the owned fifth slot is white, the unowned
				// first one isn't.
				Assert.Equal(Color.white, third[4].color);
				Assert.NotEqual(Color.white, third[0].color);
				game.Tap(() => Row(game, 3), "the part-owned collection");
				Message(game, "message.emoji.blockedcollection.message");
				// The refusal leaves the active collection at 1.
				Assert.Equal(1, PlayerState.activeEmojiCollection);
				game.Tap(() => Row(game, 2), "the whole collection");
				Assert.Equal(2, PlayerState.activeEmojiCollection);
			}
		}

		static Label SlotText(Game game, int slot)
		{
			return game.Find<Label>(l => l.name == "phraseLabel" && Inside(l, "PhraseSlot " + slot));
		}

		/// <summary>Drags the phrase list up, above the tab buttons that cover its foot.</summary>
		static void Scroll(Game game)
		{
			game.host.Drag(360, 850, 360, 450);
			game.host.Wait(1f);
		}

		static void Phrases()
		{
			using (Game game = new Game())
			{
				Open(game, "SubsectionButton 2");
				Scroll(game);
				// Selecting a phrase not yet owned and then a slot leaves the slot as it was, as
				// the next check shows.
				game.Tap(() => game.Named("Phrase 9"), "a phrase not owned");
				game.Tap(() => game.Named("PhraseSlot 0"), "the first slot");
				Assert.Equal(1, PlayerState.activePhrases[0]);
				game.Tap(() => game.Find<Element>(b => b.name == "BuyButton" && Inside(b, "Collection 2")), "the second collection's price");
				// The purchase is done once Phrase 9's element reports owned.
				game.WaitFor(() => game.Find<ExpanderListElement>(e => e.name == "Phrase 9" && e.owned) != null, 3, "the second collection bought");
				Assert.Equal("30", game.State()["diamond"].ToString());
				// The list is dragged up again before Phrase 9 is tapped, since the tab buttons
				// cover its foot.
				Scroll(game);
				game.Tap(() => game.Named("Phrase 9"), "the ninth phrase");
				game.Tap(() => game.Named("PhraseSlot 0"), "the first slot");
				Assert.Equal(9, PlayerState.activePhrases[0]);
				// The slot is stored in PlayerPrefs under a key with the slot's index.
				Assert.Equal("9", PlayerPrefs.GetString("activePhrases0"));
				Assert.Equal(L.GetString("phrase.9"), SlotText(game, 0).text);
				game.Tap(() => game.Named("buttonIconHolder 2"), "the play page");
				game.WaitFor(() => MainMenu.current.mainMenuGUI.MainMenuSlider.curentPageIndex == 2, 3, "the play page");
				game.Play();
				// The table is up once its Timer shows and the splash screen has gone, within 20
				// s.
				game.WaitFor(() => game.Named("Timer") != null && game.Named("SplashScreen") == null, 20, "the table");
				game.Tap(() => game.Named("PhrasesButton"), "the table's phrases button");
				game.WaitFor(() => game.Find<Label>(l => Inside(l, "phrases_1_back")) != null, 2, "the phrase panel");
				// The first label of the table's phrase panel shows the phrase put in slot 0.
				Assert.Equal(L.GetString("phrase.9"), game.Find<Label>(l => Inside(l, "phrases_1_back")).text);
			}
		}

		static void SaveSlots()
		{
			using (Game game = new Game())
			{
				Open(game, "SubsectionButton 2");
				// Slot then phrase: phrase 5 goes into slot 3.
				game.Tap(() => game.Named("PhraseSlot 3"), "the fourth slot");
				game.Tap(() => game.Named("Phrase 5"), "the fifth phrase");
				// Phrase then slot: phrase 2 goes into slot 5; both orders fill a slot.
				game.Tap(() => game.Named("Phrase 2"), "the second phrase");
				game.Tap(() => game.Named("PhraseSlot 5"), "the last slot");
				Assert.Equal(new[] { 1, 2, 3, 5, 5, 2 }, PlayerState.activePhrases);
				// The host is closed before its prefs file is copied; Dispose later deletes the
				// original, not the copy.
				game.host.Close();
				File.Copy(game.prefs, Copy, true);
			}
		}

		static void LoadSlots()
		{
			// A fresh server on a new port, but the host starts on the copied prefs.
			using (Game game = new Game(null, Copy))
			{
				// The prefs keep the coming-soon stamp too.
				Open(game, "SubsectionButton 2", false);
				// Slots 3 and 5 keep the phrases chosen in the previous launch, and their labels
				// show those phrases' texts.
				Assert.Equal(new[] { 1, 2, 3, 5, 5, 2 }, PlayerState.activePhrases);
				Assert.Equal(L.GetString("phrase.5"), SlotText(game, 3).text);
				Assert.Equal(L.GetString("phrase.2"), SlotText(game, 5).text);
			}
		}
	}
}
