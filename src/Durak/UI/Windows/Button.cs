using System;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;

namespace Durak.UI.Windows
{
	/// <summary>
	/// A window's button: a sprite with a title (the localized textLocalID). It is made hidden and
	/// shows with Appear; a tap plays the click and runs the action.
	/// </summary>
	public class Button : TexturedRect
	{
		static AudioClip click = Resources.Load("sound/button_click") as AudioClip;

		public readonly Label title;

		public Button(string textLocalID, Action action, ButtonStyle style)
		{
			Atlas atlas = Atlas.Get("mainmenu");
			title = new Label(new Unit(0.03f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.Style("width:100%;center:0sh;top:0.017sh;z-index:2;").AppendTo(this).SetName("title") as Label;
			if (style == ButtonStyle.auth_GPG)
			{
				SetSprite(atlas["auth_button"], SpriteSetMode.textureAndSize);
				new TexturedRect().SetSprite(atlas["icon_gpg"]).Style("top:0.006sh;left:0.013sh;z-index:1;").SetName("icon").AppendTo(this);
				title.SetColor(new Color(0.07f, 0.87f, 0.47f));
				title.SDF_Effect_Stroke(new Color(0, 0, 0), 0.25f, 0.3f);
			}
			else
			{
				SetSprite(atlas["button_mid"], SpriteSetMode.textureAndSize);
				title.SetColor(new Color(0.99f, 0.89f, 0.6f));
				title.SDF_Effect_Stroke(new Color(0.3686f, 0.18f, 0.02745f), 0.218f, 0.535f);
			}
			if (textLocalID != null)
				title.SetLocalization(textLocalID);
			SetName("Button " + textLocalID);
			OnTap((s, e) =>
			{
				SoundManager.PlayIntarface(click, 1, false);
				if (action != null)
					action();
			});
			Hide();
		}

		public Button Appear()
		{
			FadeInRecursively(0.2f);
			return this;
		}

		public void Desappear()
		{
			FadeOutRecursively(0.12f);
		}
	}
}
