using System;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;

namespace Durak.UI.Windows
{
	/// <summary>
	/// A window with a title and one button; the content is appended to it by the caller, placed in
	/// screen heights from the top of the screen (the background spans 0.25..0.75).
	/// </summary>
	public class InfoWindow : Window
	{
		Label title;

		public InfoWindow(string titleLocalId) : base(new BackDefenition(0.25f, 0.5f, BackgroundStyle.dark_Blue), ShaderMode.blackHalfShadow, false)
		{
			title = new Label(new Unit(0.035f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetLocalization(titleLocalId)
				.Style("width:100%;center:0sh;top:0.0161sh;z-index:10;")
				.SetName("title").AppendTo(background).Hide() as Label;
			onAppear += () => title.FadeIn(0.2f, () => title.SDF_Effect_DropShadow(Color.black, 0, 0.48f, Vector2.zero));
			onDessapear += () => title.SDF_Effect_None().FadeOut(0.12f);
		}

		/// <summary>
		/// The button's title is text as it is shown, not a localization key.
		/// </summary>
		public void SetButton(string text, Action action)
		{
			var button = new Button(null, action, ButtonStyle.window_blue);
			button.title.SetText(text);
			button.Style("center:0sh;bottom:0.03sh;z-index:5;").AppendTo(background);
			onAppear += () => button.Appear();
			onDessapear += button.Desappear;
		}
	}
}
