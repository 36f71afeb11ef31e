namespace LanteTra.UI
{
	/// <summary>
	/// Four edges in one unit. Element rects are absolute screen pixels (top-left origin, y
	/// down); uv rects keep top as the upper v.
	/// </summary>
	public struct StyleRect
	{
		public float left, top, right, bottom;
		public SUnit unitType;

		public StyleRect(float left, float top, float right, float bottom)
			: this(left, top, right, bottom, SUnit.pixel)
		{
		}

		public StyleRect(float left, float top, float right, float bottom, SUnit unitType)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
			this.unitType = unitType;
		}

		/// <summary>
		/// Edge by edge, keeping the unit of a.
		/// </summary>
		public static StyleRect Lerp(StyleRect a, StyleRect b, float t)
		{
			return new StyleRect(a.left + (b.left - a.left) * t, a.top + (b.top - a.top) * t,
				a.right + (b.right - a.right) * t, a.bottom + (b.bottom - a.bottom) * t, a.unitType);
		}
	}
}
