using System.Collections.Generic;

namespace Durak.Collections.Phrases
{
	/// <summary>
	/// Every phrase the game knows, in collections of six: collection c (0-based) holds ids
	/// 6c+1..6c+6, and the text of phrase id is the localization key "phrase.&lt;id&gt;". The first
	/// collection is everyone's; the others are bought with crystals (player.buyPhrase id=c+1).
	/// </summary>
	public static class PhraseCollection
	{
		public const int collectionSize = 6;

		/// <summary>
		/// Crystal price of each collection.
		/// </summary>
		public static readonly int[] prices = { 0, 20, 40 };

		public static int collectionCount
		{
			get { return prices.Length; }
		}

		/// <summary>
		/// Throws KeyNotFoundException for an id outside every collection.
		/// </summary>
		public static Phrase GetPhrase(int id)
		{
			if (id < 1 || id > collectionCount * collectionSize)
				throw new KeyNotFoundException("No phrase " + id);
			return new Phrase { id = id, localID = "phrase." + id };
		}

		public static Phrase[] GetCollection(int index)
		{
			var phrases = new Phrase[collectionSize];
			for (int i = 0; i < collectionSize; i++)
				phrases[i] = GetPhrase(index * collectionSize + i + 1);
			return phrases;
		}
	}
}
