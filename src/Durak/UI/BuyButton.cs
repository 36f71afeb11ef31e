/*
 * Price button whose buy sprite sits at the right edge, vertically centred. Above it, at z-index
 * 40, are the price as black-stroked text and a crystal icon. Tapping runs the callback through
 * SimpleButton, which starts active and plays the slide clip on release.
 */
using LanteTra.UI;
using LanteTra.UI.Font;
using Durak.Net;
using Durak.Progress;
using UnityEngine;

namespace Durak.UI
{
    class BuyButton : SimpleButton
    {
        Label buttonText;
        int id;

        public BuyButton(int price, int id, System.Action callback) : base(callback)
        {
            SetName("BuyButton");
            this.id = id;

            
            SetSprite(Atlas.Get("mainmenu")["phrases_buy_button"], SpriteSetMode.textureAndSize).Style("middle:0sh;right:0.02sh;");

            buttonText = new Label(LanteTra.UI.Font.Font.Get("BlocExtCondC"), new Unit(0.028f, SUnit.screenHeight), TextAlign.left, TextVAlign.top).SetText(price.ToString())
                .SDF_Effect_Stroke(new Color(0, 0, 0), 0.5f, 0.406f)
                .Style("top:0.01sh;width:0.3sh;z-index:40;left:0.07sh;").AppendTo(this).SetName("priceLabel") as Label;
            TexturedRect crystalIcon = new TexturedRect().SetSprite(Atlas.Get("game")["rew_cry"], SpriteSetMode.textureAndSize).Style("bottom:0.035sh;width:0.04sh;height:0.04sh;z-index:40;center:0.03sh;middle:0sh;").AppendTo(this) as TexturedRect;
        }
    }
}
