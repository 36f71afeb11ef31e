namespace Durak.UI
{
	/// <summary>
	/// What a seat's speech cloud says: check ("Бито", done) or put ("Я беру", I take).
	/// </summary>
	public static class PlayerMessages
	{
		public const int check = 0;
		public const int put = 1;
	}
}
