using LanteTra.UI;
using UnityEngine;

namespace Durak.UI
{
	/// <summary>
	/// Loading screen over the whole GUI that is active when it is made, with an optional progress
	/// bar (0..100). Progress given after Remove is ignored.
	/// </summary>
	public class SplashScreen : TexturedRect
	{
		TexturedRect bar;
		TexturedRect fill;
		int progress;

		public SplashScreen()
		{
			SetTexture(Resources.Load<Texture2D>("texture/background"))
				.Style("width:100%;height:100%;left:0sh;top:0sh;z-index:500;")
				.SetName("SplashScreen").AppendToRoot();
		}

		public void AddProgressBar()
		{
			bar = new TexturedRect().SetColor(new Color(0, 0, 0, 0.6f))
				.Style("width:0.3sh;height:0.014sh;center:0sh;bottom:0.12sh;")
				.SetName("ProgressBar").AppendTo(this) as TexturedRect;
			fill = new TexturedRect().SetColor(new Color(0.53f, 0.81f, 0.12f))
				.Style("left:0sh;top:0sh;height:100%;z-index:1;")
				.SetName("Progress").AppendTo(bar) as TexturedRect;
			SetProgress(progress);
		}

		public void SetProgress(int value)
		{
			if (removed)
				return;
			progress = System.Math.Min(System.Math.Max(value, 0), 100);
			if (fill != null)
				fill.Style("width:" + progress + "%;");
		}

		public void AddProgress(int value)
		{
			SetProgress(progress + value);
		}
	}
}
