/*
 * Simple button showing the left-arrow sprite on its anchor; the callback runs on tap.
 */
using System;
using LanteTra.UI;

namespace Durak.UI
{
	public class LeftSimpleButton : SimpleButton
	{
		public LeftSimpleButton(Action callBack) : base(callBack)
		{
			Atlas atlas = Atlas.Get("mainmenu");
			SetSprite(atlas["arrow_left"], SpriteSetMode.textureAndSize).AppendTo(anchor);
		}
	}
}
