using System;
using LanteTra.UI;
using UnityEngine;
using Rect = LanteTra.UI.Rect;

namespace Durak.UI.Windows
{
	public enum ShaderMode
	{
		blackHalfShadow
	}

	/// <summary>
	/// A modal window over the whole screen: a shade that takes every tap outside the window (and
	/// closes it when allowClose), and a background holding the titles and canvases. It appends
	/// itself to the root and appears after the current update, so that callers can add content
	/// first; Close fades it out, removes it and raises onClose.
	/// </summary>
	public class Window : Rect
	{
		/// <summary>
		/// The window's panel; top and height in screen heights.
		/// </summary>
		public class Background : TexturedRect
		{
			public void ChangeSize(float top, float height)
			{
				Style("top:" + top + "sh;height:" + height + "sh;");
			}
		}

		protected Background background;
		protected event Action onAppear;
		protected event Action onDessapear;
		public event Action<Window> onClose;

		TexturedRect shade;
		bool closing;

		public Window(BackDefenition back, ShaderMode shaderMode, bool allowClose)
		{
			Style("width:100%;height:100%;left:0sh;top:0sh;z-index:300;").SetName("Window").AppendToRoot();

			shade = new TexturedRect().SetColor(new Color(0, 0, 0, 0.5f))
				.Style("width:100%;height:100%;left:0sh;top:0sh;")
				.SetName("Shade").AppendTo(this).Hide() as TexturedRect;
			shade.OnTap((s, e) =>
			{
				if (allowClose)
					Close();
			});

			background = new Background().SetColor(new Color(0.11f, 0.27f, 0.41f))
				.Style("width:96%;center:0sh;z-index:2;")
				.SetName("Background").AppendTo(this).Hide() as Background;
			background.ChangeSize(back.top, back.height);

			LanteTra.Application.ExecuteAfterUpdate(() =>
			{
				if (!closing)
					Appear();
			});
		}

		protected Canvas CreateCanvas(float top, float height, CanvasStyle style)
		{
			return new Canvas(top, height, style).AppendTo(background) as Canvas;
		}

		protected virtual void Appear()
		{
			shade.Show();
			background.Show();
			if (onAppear != null)
				onAppear();
		}

		protected virtual void Dessapear()
		{
			if (onDessapear != null)
				onDessapear();
		}

		public void Close()
		{
			if (closing)
				return;
			closing = true;
			Dessapear();
			new LanteTra.Timer(0.15f, () =>
			{
				Remove();
				if (onClose != null)
					onClose(this);
			}, "close_window_" + iUID);
		}
	}
}
