using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Durak.Collections.Phrases;
using Durak.UI;
using Durak.UI.Sections.Character;
using LanteTra;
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
