namespace LanteTra.UI.Font.Farsi
{
	/// <summary>
	/// The text preprocessor of the Farsi ("fa") localization. The game never selects "fa" (it picks
	/// only "en" or "ru", and there is no Farsi font or text), so no text reaches it: it passes the
	/// text through unchanged.
	/// </summary>
	public static class FarsiCharacterPreprocess
	{
		public static void Init()
		{
		}

		public static string ProcessString(string text)
		{
			return text;
		}
	}
}
