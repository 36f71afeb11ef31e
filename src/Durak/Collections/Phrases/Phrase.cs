namespace Durak.Collections.Phrases
{
	/// <summary>
	/// A quick-chat phrase: its id and the localization key of its text. A new Phrase has an
	/// empty key, which names no text.
	/// </summary>
	public class Phrase
	{
		public int id;
		public string localID = string.Empty;
	}
}
