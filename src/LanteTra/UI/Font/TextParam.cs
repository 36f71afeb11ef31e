using UnityEngine;

namespace LanteTra.UI.Font
{
	/// <summary>
	/// Layout and colour settings of one text, and what laying it out measured. A struct: Font
	/// copies it to push and pop inline tags.
	/// </summary>
	public struct TextParam
	{
		public Unit _charSize;
		public TextAlign align;
		public TextVAlign valign;
		/// <summary>Line step as a multiple of the font size.</summary>
		public float lineHeight;
		public float lineOffset;
		public Vector2 areaSize;
		public Vector2 calculatedSize;
		public Vector2[] charPosition;
		public Color textColor;
		public Color textColor2;
		public FontColorFilling colorFilling;
		public bool needRebuild;
		public bool pixelSnap;
		public bool generatePositionMap;
		public bool multyline;

		public Unit charSize
		{
			get { return _charSize; }
			set { _charSize = value; }
		}

		public static TextParam Default
		{
			get
			{
				return new TextParam
				{
					lineHeight = 1f,
					textColor = Color.white,
					textColor2 = Color.white,
					colorFilling = FontColorFilling.solid,
					multyline = true,
					needRebuild = true
				};
			}
		}
	}
}
