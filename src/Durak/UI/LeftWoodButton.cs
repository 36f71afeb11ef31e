/*
 * Wood button showing the character atlas's left item sprite, with its tap sound changed from
 * WoodButton's big click to the slide clip.
 */
using System;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using static LanteTra.UI.Rect;

namespace Durak.UI
{
    public class LeftWoodButton : WoodButton
    {
        
        public LeftWoodButton(Action callBack) : base(callBack, AnchorButton.ButtonState.active)
        {
            Atlas atlas = Atlas.Get("character");
            SetSprite(atlas["item_left"], SpriteSetMode.textureAndSize).AppendTo(anchor);
        }
        public override void TapSound()
        {
            SoundManager.PlayIntarface(wood_button_slide, 1, false);
        }
    }
}
