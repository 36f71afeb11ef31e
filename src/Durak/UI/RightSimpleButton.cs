/*
 * Simple button showing the right-arrow sprite on its anchor; the callback runs on tap.
 */
using System;
using LanteTra.UI;

namespace Durak.UI
{
	public class RightSimpleButton : SimpleButton
	{
		public RightSimpleButton(Action callBack) : base(callBack)
		{
			Atlas atlas = Atlas.Get("mainmenu");
			SetSprite(atlas["arrow_right"], SpriteSetMode.textureAndSize).AppendTo(anchor);
		}
	}
}
