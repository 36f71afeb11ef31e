/*
 * Builds a modal message window with a localized title, a localized body text on a beige canvas,
 * and up to two buttons. The window's height follows the body text: whenever the message label
 * rebuilds its text, SetTextHeight resizes the canvas and the background from the measured text
 * height. Buttons are added through CreateButton, and Appear lays out only the buttons already in
 * the list. Dessapear fades out the title, the message and every button.
 */
using System.Collections.Generic;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;
using GUI = LanteTra.UI.GUI;
using Font = LanteTra.UI.Font.Font;

namespace Durak.UI.Windows
{
    public class MessageWindow : Window
    {
        LanteTra.UI.Label title;
        LanteTra.UI.Label message;
        Canvas messageCanvas;

        Atlas atlas;

        List<Button> buttons;
        
        /// <summary>
        /// The background size passed to the base is replaced whenever SetTextHeight runs after the
        /// message text is measured.
        /// </summary>
        public MessageWindow(string titleLocalID, string messageLocalId, bool allowClose) : base(new BackDefenition(0.2f, 0.33f, BackgroundStyle.dark_Blue), ShaderMode.blackHalfShadow, allowClose)
        {
            buttons = new List<Button>(3);
            messageCanvas = CreateCanvas(0.075f, 0.4f, CanvasStyle.beige);
            CreateTitle(titleLocalID);
            CreateMessageText(messageLocalId);
        }

        void CreateTitle(string titleLoaclId)
        {
            ScreenHeight fontSize = GUI.active.screenType == ScreenType.normal ? new ScreenHeight(0.037f) : new ScreenHeight(0.033f);
            // The title is created hidden and only becomes visible through the fade in Appear.
            title = new LanteTra.UI.Label(fontSize, TextAlign.center, TextVAlign.top)
                .SetLocalization(titleLoaclId)
                .SetName("title")
                .Style("width:100%;center:-0.022sh;top:0.0161sh;z-index:10;")
                .AppendTo(background).Hide() as LanteTra.UI.Label;
        }

        void CreateMessageText(string messageLocalId)
        {
            Font font = Font.Get("BlocExtCondC");
            ScreenHeight fontSize = GUI.active.screenType == ScreenType.normal ? new ScreenHeight(0.03f) : new ScreenHeight(0.027f);
            message = new LanteTra.UI.Label(font, fontSize, TextAlign.left, TextVAlign.top)
                .SetLocalization(messageLocalId)
                .Style("width:100%;pixel-correction:0,0.02,0,0.02#sh;top:0.02sh;color:#45626c;z-index:15;")
                .SetName("message_text")
                .AppendTo(messageCanvas) as LanteTra.UI.Label;

            // buttons.Count is read when this fires. A second button added after the last rebuild
            // does not get its extra row of height until the text rebuilds again.
            message.OnTextRebuild((sender, evnt) =>
            {
                SetTextHeight(message.fontParams.calculatedSize.y);
            });
        }

        void SetTextHeight(float textHeight)
        {
            // The text height becomes a fraction of the screen height, plus 0.1. Example on a
            // normal 1080 px screen with 108 px of text: 108/1080 + 0.1 = 0.2, window height 0.2 +
            // 0.15 - 0.023 = 0.327, canvas height 0.24, and ChangeSize gets 0.48 - 0.1635 = 0.3165
            // and 0.327. On a tall screen with two buttons, the extra 0.08 turns these into 0.28,
            // 0.407, 0.32 and 0.2765.
            float additionalHeight = textHeight / GUI.active.screenHeight + 0.1f;

            // On tall screens two buttons are stacked vertically (see Appear), so extra room is
            // added for the second row.
            if(GUI.active.screenType != ScreenType.normal && buttons.Count == 2)
            {
                additionalHeight += 0.08f;
            }

            float windowHeight = additionalHeight + 0.15f - 0.023f;
            messageCanvas.SetHeight(additionalHeight+0.04f);
            background.ChangeSize(0.48f - (windowHeight / 2f), windowHeight);    
        }

        public Button CreateButton(string textLocalID, System.Action action, ButtonStyle style = ButtonStyle.window_blue)
        {
            // Appear and SetTextHeight handle only the one- and two-button cases, so a third call
            // throws.
            if(buttons.Count >= 2)
            {
                throw new System.Exception("Buttons count overflow");
            }

            var button = new Button(textLocalID, action, style);
            button.AppendTo(messageCanvas);
            // This is the default bottom offset; on tall screens Appear raises the first of two
            // buttons to 0.09.
            button.bottom = new ScreenHeight(0.018f);
            buttons.Add(button);
            return button;
        }

        protected override void Appear()
        {
            base.Appear();
            // The drop shadow is added in the fade-in completion callback, and Dessapear removes
            // it before fading out.
            title.FadeIn(0.2f, () => title.SDF_Effect_DropShadow(Color.black, 0, 0.48f, Vector2.zero));
            message.FadeIn(0.2f);

            // With no buttons, neither case runs and the window shows only the title and the text.
            switch (buttons.Count)
            {
                case 1:
                    var button = buttons[0].Appear();
                    button.center = new Unit(0);
                break;
                case 2:
                    var okButton = buttons[0].Appear();
                    var cancelButton = buttons[1].Appear();

                    // On tall screens the first button sits above the second. On normal ones they
                    // sit side by side at ±0.12 screen heights.
                    if(GUI.active.screenType != ScreenType.normal)
                    {
                        okButton.center = new Unit(0);
                        okButton.bottom = new ScreenHeight(0.09f);
                        cancelButton.center = new Unit(0);
                    }
                    else
                    {
                        okButton.center = new ScreenHeight(-0.12f);
                        cancelButton.center = new ScreenHeight(0.12f);
                    }

                break;
            }
        }

        protected override void Dessapear()
        {
            base.Dessapear();
            title.SDF_Effect_None().FadeOut(0.15f);
            message.FadeOut(0.15f);

            foreach (var button in buttons)
            {
                button.Desappear();
            }
        }
    }

}
