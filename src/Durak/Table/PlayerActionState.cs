namespace Durak.Table
{
	/// <summary>
	/// The local player's role in the current round.
	/// </summary>
	public enum PlayerActionState
	{
		nothing,
		attacker,
		deffender,
		secondAttacker
	}
}
