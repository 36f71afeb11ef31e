/*
 * Wood button created active, showing the settings sprite on its anchor, which Button scales on
 * hover.
 */
using System;
using LanteTra.UI;

namespace Durak.UI
{
    public class SettingWoodButton : WoodButton
    {
		public SettingWoodButton(Action callBack) : base(callBack, AnchorButton.ButtonState.active)
		{
			Atlas atlas = Atlas.Get("mainmenu");
			SetSprite(atlas["settings_button"], SpriteSetMode.textureAndSize).AppendTo(anchor);
		}
    }
}
