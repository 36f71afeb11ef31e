/*
 * Wood button created active, showing the stakes-info sprite on its anchor so it scales on hover.
 */
using System;
using LanteTra.UI;

namespace Durak.UI
{
    public class InfoWoodButton : WoodButton
    {
        public InfoWoodButton (Action callBack) :base(callBack, AnchorButton.ButtonState.active)
    	{
    		Atlas atlas = Atlas.Get("mainmenu");
    		SetSprite(atlas["button_stakes_info"], SpriteSetMode.textureAndSize).AppendTo(anchor);
    	}
    }
}
