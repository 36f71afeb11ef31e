namespace LanteTra.Net.Request
{
	/// <summary>
	/// Which asset loading failures are reported.
	/// </summary>
	[System.Flags]
	public enum AssetLoadingErrorReporting
	{
		downloadError = 1,
		parseError = 2,
		everything = downloadError | parseError
	}
}
