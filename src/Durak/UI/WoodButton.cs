/*
 * Base for wood-style buttons: it takes an initial state and plays the big click clip on every
 * finger release.
 */
using System;
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace Durak.UI
{
    public class WoodButton : Button
    {
        public WoodButton(Action callBack, ButtonState state) :base(callBack, state)
        {

        }

        public override void TapSound()
        {
            SoundManager.PlayIntarface(wood_button_big_click, 1, false);
        }
    }
}
