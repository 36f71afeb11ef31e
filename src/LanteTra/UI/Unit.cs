namespace LanteTra.UI
{
	/// <summary>
	/// How a Unit value is read: pixels, a percent (0..100) of the parent's client size, a
	/// fraction of the screen height ("sh"), texture coordinates, a raw number or texture pixels.
	/// invalid means "not set".
	/// </summary>
	public enum SUnit
	{
		invalid,
		pixel,
		percent,
		screenHeight,
		uv,
		value,
		nSpace
	}

	/// <summary>
	/// A length with its unit; one argument means pixels.
	/// </summary>
	public struct Unit
	{
		public float value;
		public SUnit type;

		public Unit(float value, SUnit type = SUnit.pixel)
		{
			this.value = value;
			this.type = type;
		}
	}
}
