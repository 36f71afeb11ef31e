using LanteTra.UI;
using UnityEngine;

namespace Durak.UI.Windows
{
	public enum CanvasStyle
	{
		beige
	}

	/// <summary>
	/// A panel inside a window's background that holds its labels and buttons; top and height are
	/// in screen heights from the background's top.
	/// </summary>
	public class Canvas : TexturedRect
	{
		public Canvas(float top, float height, CanvasStyle style)
		{
			SetColor(new Color(0.96f, 0.89f, 0.75f))
				.Style("width:94%;center:0sh;top:" + top + "sh;z-index:1;")
				.SetName("Canvas");
			SetHeight(height);
		}

		public void SetHeight(float height)
		{
			Style("height:" + height + "sh;");
		}
	}
}
