/*
 * A Button that always starts active and plays the slide clip on every finger release.
 */
using System;
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace Durak.UI
{
	public class SimpleButton : Button
    {
        public SimpleButton(Action callBack): base(callBack, AnchorButton.ButtonState.active)
		{

		}

        public override void TapSound()
        {
            SoundManager.PlayIntarface(wood_button_slide, 1, false);
        }
    }
}
