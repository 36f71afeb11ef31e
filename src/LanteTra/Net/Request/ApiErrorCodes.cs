namespace LanteTra.Net.Request
{
	/// <summary>
	/// The "res" code of a server reply (ApiResponse.responceState).
	/// </summary>
	public enum ApiErrorCodes
	{
		ok = 0,
		invaludRequest = 1,
		account_NotEnoughtMoney = 10,
		account_NotEnoughtGold = 11,
		account_NotEnoughtEnergy = 12
	}
}
