using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Durak.Collections.Phrases;
using Durak.UI;
using Durak.UI.Sections.Character;
using LanteTra;
using LanteTra.UI;
using Xunit;

namespace Durak.Tests
{
	public class LocalizationTests
	{
		static readonly string[] languages = { "en", "ru" };

		[Fact]
		public void Both_languages_have_every_key_of_the_other_and_of_the_code() { Isolated.Run(typeof(LocalizationTests), nameof(SameKeys)); }

		/// <summary>
		/// Tables accumulate on a language switch, so a key only one language has would keep the
		/// other language's text or show #UNDEF#. Keys the code builds from its own tables (phrases,
		/// their collections, emoji collections, chests) must be there too, and the templates must
		/// take the arguments their callers pass.
		/// </summary>
		static void SameKeys()
		{
			using (Game game = new Game())
			{
				List<string> keys = languages.SelectMany(Names).ToList();
				for (int c = 0; c < PhraseCollection.collectionCount; c++)
				{
					keys.Add("phrase.collection." + (c + 1));
					keys.AddRange(PhraseCollection.GetCollection(c).Select(p => p.localID));
				}
				for (int k = 1; k <= EmojiSlotManager.collectionCount; k++)
					keys.Add("emodji.collection." + k);
				foreach (ChestOffer.typeChest t in Enum.GetValues(typeof(ChestOffer.typeChest)))
					keys.Add("chest." + t);
				foreach (string lang in languages)
				{
					Localization.Clear();
					Localization.ParceResourceFolder(lang, "local/" + lang + "/GUI/");
					Assert.Equal(lang, Localization.prefix);
					foreach (string key in keys)
						Assert.True(Localization.StringExists(key), lang + " lacks " + key);
					Assert.Contains("1234", Localization.GetFormatetString("pvp.jackpot_win2", 1234));
					Assert.Contains("56", Localization.GetFormatetString("pvp.jackpot_win3", 56));
					Assert.Equal(3, Localization.GetString("pvp.rules_text").Split('\n').Length);
				}
			}
		}

		[Fact]
		public void A_launch_in_Russian_shows_every_menu_page_in_Russian() { Isolated.Run(typeof(LocalizationTests), nameof(MenuInRussian)); }

		/// <summary>
		/// With no language saved, the device's language picks the texts and is saved. Each page of
		/// the menu, the character tabs and the coming-soon window are walked by taps.
		/// </summary>
		static void MenuInRussian()
		{
			UnityEngine.Application.systemLanguage = UnityEngine.SystemLanguage.Russian;
			using (Game game = new Game())
			{
				game.ToMenu();
				Assert.Equal("ru", UnityEngine.PlayerPrefs.GetString("language"));
				game.WaitFor(() => game.Text("СКОРО") != null, 3, "the coming-soon window in Russian");
				NoUndefined(game);
				game.Tap(() => game.Named("Button button.ok"), "the coming-soon OK");
				game.WaitFor(() => game.Find<Durak.UI.Windows.Window>() == null, 2, "the coming-soon window to close");
				string[] pages = { "bottommenu.shop", "bottommenu.character", "bottommenu.pvp", "bottommenu.pvp2", "bottommenu.chests" };
				for (int i = 0; i < pages.Length; i++)
				{
					game.Tap(() => game.Named("buttonIconHolder " + i), pages[i]);
					string name = Localization.GetString(pages[i]);
					game.WaitFor(() => game.Find<Label>(l => l.name == "Label Page " + (i + 1) + " Name" && l.text == name) != null, 3, name);
					Assert.Matches("^[А-ЯЁ]+$", name);
					NoUndefined(game);
					if (i != 1)
						continue;
					for (int tab = 1; tab < 3; tab++)
					{
						game.Tap(() => game.Named("SubsectionButton " + tab), "character tab " + tab);
						game.host.Wait(1);
						NoUndefined(game);
					}
				}
				game.WaitFor(() => game.Text("СУНДУК УДАЧИ") != null, 1, "the chests in Russian");
			}
		}

		static void NoUndefined(Game game)
		{
			Label undefined = game.Find<Label>(l => l.text != null && l.text.Contains("#UNDEF#"));
			Assert.True(undefined == null, (undefined == null ? "" : undefined.name) + " shows #UNDEF#\n" + game.host.Screen());
		}

		/// <summary>The key names of a language's files: the first word of each line that isn't a comment or a continuation.</summary>
		static IEnumerable<string> Names(string lang)
		{
			string folder = Path.Combine(UnityStandIn.Engine.resourcesFolder, "local", lang, "GUI");
			return Directory.GetFiles(folder, "*.txt").SelectMany(File.ReadAllLines)
				.Where(l => l.Length >= 3 && l[0] != '#' && l.IndexOf(' ') > 0)
				.Select(l => l.Substring(0, l.IndexOf(' '))).Where(n => n != "->");
		}
	}
}
