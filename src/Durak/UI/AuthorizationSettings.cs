/*
 * Builds a fixed settings block made of an info text and three stacked buttons. Each button is one
 * shared button sprite with its own icon and a localized label. The buttons and labels are kept in
 * public fields and have no tap handlers attached here. Only the first label starts with the
 * "connect" text, in green; the other two start with "disconnect", in white.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using Durak.Progress;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font.Font;

namespace Durak.UI
{
    class AuthorizationSettings : Rect
    {
        /// <summary>
        /// Each button is placed 0.07 screen heights below the previous one (tops 0.06, 0.13 and
        /// 0.2 sh), all centered horizontally in the block.
        /// </summary>
        public TexturedRect buttonGPG;
        public TexturedRect buttonVK;
        public TexturedRect buttonOD;
        /// <summary>
        /// The label fields stay public so their localization key and color can be changed after
        /// construction without rebuilding the button.
        /// </summary>
        public Label GPG_label;
        public Label VK_label;
        public Label OD_label;

        public AuthorizationSettings()
        {
            Atlas SettingsAtlas = Atlas.Get("mainmenu");
            Font LocalFont = Font.Get("BlocExtCondC");

            Style("width:0.47sh;height:0.275sh;top:0.67sh;center:0sh;z-index:5;").SetName("Language BLOCK");

            // The info text sits at the very top of the block, so the first button's 0.06sh offset
            // leaves room for it.
            Label info_label = new Label(LocalFont,new Unit(0.017f,SUnit.screenHeight), TextAlign.left, TextVAlign.top).SetLocalization( "settings.auth.info" ).Style("width:100%;center:0sh;top:0sh;color:#45626c;").SetName("info_label").AppendTo(this) as Label;

            buttonGPG = new TexturedRect().SetSprite(SettingsAtlas["auth_button"]).Style("top:0.06sh;center:0sh;").SetName("buttonGPG").AppendTo(this) as TexturedRect;
            // The icon sits 0.013sh from the button's left edge, and the label starts at 0.07sh,
            // so the text begins to the right of the icon.
            TexturedRect IconGPG = new TexturedRect().SetSprite( SettingsAtlas["icon_gpg"] ).Style( "top:0.006sh;left:0.013sh;" ).SetName( "IconGPG" ).AppendTo( buttonGPG ) as TexturedRect;
                GPG_label = new Label(LocalFont,new Unit(0.023f,SUnit.screenHeight), TextAlign.left, TextVAlign.top).SetLocalization( "settings.auth.connect" ).Style("width:100%;left:0sh;left:0.07sh;top:0.015sh;color:#13df78;").SetName("GPG_label").AppendTo(buttonGPG) as Label;
                // A black signed-distance-field stroke outlines the text so it stays readable on
                // the button sprite.
                GPG_label.SDF_Effect_Stroke(new Color(0,0,0),0.25f,0.3f);

            buttonVK = new TexturedRect().SetSprite(SettingsAtlas["auth_button"]).Style("top:0.13sh;center:0sh;").SetName("buttonVK").AppendTo(this) as TexturedRect;
            TexturedRect IconVK = new TexturedRect().SetSprite( SettingsAtlas["icon_vk"] ).Style( "top:0.006sh;left:0.013sh;" ).SetName( "IconVK" ).AppendTo( buttonVK ) as TexturedRect;
                // Unlike the first label, this one starts with the "disconnect" key in white, so
                // the two states differ in both text and color.
                VK_label = new Label(LocalFont,new Unit(0.023f,SUnit.screenHeight), TextAlign.left, TextVAlign.top).SetLocalization( "settings.auth.disconnect" ).Style("width:100%;left:0sh;left:0.07sh;top:0.015sh;color:#ffffff;").SetName("VK_label").AppendTo(buttonVK) as Label;
                VK_label.SDF_Effect_Stroke(new Color(0,0,0),0.25f,0.3f);

            buttonOD = new TexturedRect().SetSprite(SettingsAtlas["auth_button"]).Style("top:0.2sh;center:0sh;").SetName("buttonOD").AppendTo(this) as TexturedRect;
            TexturedRect IconOD = new TexturedRect().SetSprite( SettingsAtlas["icon_od"] ).Style( "top:0.006sh;left:0.013sh;" ).SetName( "IconOD" ).AppendTo( buttonOD ) as TexturedRect;
                OD_label = new Label(LocalFont,new Unit(0.023f,SUnit.screenHeight), TextAlign.left, TextVAlign.top).SetLocalization( "settings.auth.disconnect" ).Style("width:100%;left:0sh;left:0.07sh;top:0.015sh;color:#ffffff;").SetName("OD_label").AppendTo(buttonOD) as Label;
                OD_label.SDF_Effect_Stroke(new Color(0,0,0),0.25f,0.3f);

        }
    }

}
