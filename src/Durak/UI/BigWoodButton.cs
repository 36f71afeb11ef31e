/*
 * Large wood-style button: a mainmenu sprite sits on the scaling anchor, with a localized,
 * brown-stroked label covering the button near its top.
 */
using System;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;
using static LanteTra.UI.Rect;

namespace Durak.UI
{
	public class BigWoodButton : WoodButton
	{

		public BigWoodButton(string localizationKey, Action callBack = null, AnchorButton.ButtonState state = AnchorButton.ButtonState.active) : base(callBack, state)
		{
			Atlas atlas = Atlas.Get("mainmenu");
			SetSprite(atlas["button"], SpriteSetMode.textureAndSize).AppendTo(anchor);
			// title is Button's field, so later State changes tint it; the initial state was
			// applied in the base constructor, before title existed.
			title = new Label(new Unit(0.045f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetLocalization(localizationKey).Style("width:100%;height:100%;center:0sh;top:0.018sh;color:#fde299;")
				.AppendTo(this).SetName("Button1vs1Label") as Label;


			title.SDF_Effect_Stroke(new Color(94.0f / 255, 46.0f / 255, 7.0f / 255), 0.218f, 0.535f);

		}

		void TextRebuiding(object pSender, EventArgs pEvent)
		{
			float width = v2Size.x;
			float textWidth = title.fontParams.calculatedSize.x;
		}

		public override void Remove()
		{
			title.OnTextRebuild_Remove(TextRebuiding);
			base.Remove();
		}

	}
}
