namespace LanteTra.UI
{
	/// <summary>
	/// A fraction of the screen height, usable wherever a Unit is expected.
	/// </summary>
	public struct ScreenHeight
	{
		public float value;

		public ScreenHeight(float value)
		{
			this.value = value;
		}

		public static implicit operator Unit(ScreenHeight v)
		{
			return new Unit(v.value, SUnit.screenHeight);
		}
	}
}
