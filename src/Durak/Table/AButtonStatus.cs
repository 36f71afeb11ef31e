namespace Durak.Table
{
	/// <summary>
	/// The frame the 3D action button shows.
	/// </summary>
	public enum AButtonStatus
	{
		Attack,
		Defense,
		PickupReady,
		PickupWaiting,
		Wait
	}
}
