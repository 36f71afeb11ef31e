/*
 * Modal message boxes built from LanteTra UI elements. MessageBox places a fixed-size textured
 * panel with a title on the UI root, and subclasses add their own content plus one or two buttons
 * through CreateButtons. A tap on the root closes the box once Update has counted at least 0.75
 * seconds since it opened. Taps on the panel itself stop propagation so that they do not close it.
 * Close removes the panel and unhooks the root handler, and NotEnoughtMoney is one such box with
 * an icon, a message and two buttons.
 */
namespace Durak.UI.MessageBox {
    using LanteTra.UI;
    using LanteTra.UI.Font;
    using LanteTra.UI.Pointing;
    using LanteTra.UI.Touches;
    using UnityEngine;

    /// <summary>
    /// Describes one button: its caption, its tap action and an optional extra element appended
    /// onto the button.
    /// </summary>
    public struct MessageButton {
        public string title;
        public System.Action callback;
        public Element addContent;

        public MessageButton(string title, System.Action callback, Element addContent=null) {
            this.title = title;
            this.callback = callback;
            this.addContent = addContent;
        }
    }

    public class MessageBox : TexturedRect {
        public Label title;
        /// <summary>
        /// Seconds since creation, added up in Update. BodyTap ignores taps until this reaches
        /// 0.75.
        /// </summary>
        float delay = 0f;

        protected MessageBox(string title) {
            Debug.Log("Показываем окошко!!!");
           this.SetTexture(LanteTra.CachManager.GetTexture("messageBox"))
                .Style("width:554px;height:234px;center:0px;middle:0px;z-index:400;")
                .AppendToRoot().SetName("MessageBox");

            this.title = new Label(new Unit(22f), TextAlign.center)
                .SDF_SetThreshold(0.2f, 0.5f)
                    .SetText(title).Style("width:200px;height:30px;center:0px;top:3px;color:#222;")
                    .AppendTo(this) as Label;


            // A tap anywhere on the root goes to BodyTap, which can close the box.
            this.root.OnTap(BodyTap);
            // Stops taps on the panel from reaching the root handler, so taps inside the box never
            // close it.
            this.OnTap((s, e) => {
                e.StopPropagation();
            });
        }

        void BodyTap(Element sender, LanteTra.UI.Event evnt) {
            if (this.delay < 0.75f) return;

            this.Close();
        }


        /// <summary>
        /// Создать кнопки (одну или две)
        /// </summary>
        /// <param name="buttons"></param>
        protected void CreateButtons(params MessageButton[] buttons) {
            Element button = null;

            // Only counts of 1 and 2 are handled; any other count creates no buttons.
            switch (buttons.Length) {
                case 1:
                    button = this.CreateButton(buttons[0]);
                    button.Style("center:0px;");

                    if (buttons[0].addContent != null)
                        buttons[0].addContent.AppendTo(button);
                    break;
                case 2:
                    button = this.CreateButton(buttons[0]);
                    // With two buttons, each 130px wide, they sit 85px to either side of centre.
                    button.Style("center:-85px;");
                    if (buttons[0].addContent != null)
                        buttons[0].addContent.AppendTo(button);

                    button = this.CreateButton(buttons[1]);
                    button.Style("center:85px;");
                    if (buttons[1].addContent != null)
                        buttons[1].addContent.AppendTo(button);
                    break;
               
            }

        }

        /// <summary>
        /// Создать кнопку
        /// </summary>
        /// <param name="button">Описание кнопки</param>
        /// <returns></returns>
        Element CreateButton(MessageButton button) {
            // Uses a 130 by 38 region of the shared texture, anchored 6px above the panel's bottom
            // edge.
            var b = new TexturedRect().SetTexture(LanteTra.CachManager.GetTexture("shared"), new StyleRect(577, 49, 707, 87, SUnit.pixel))
                .Style("width:130px;height:38px;bottom:6px;color:#fff0;")
                .AppendTo(this);

            b.OnTap((s, e) => {
                // Only runs the callback; the box stays open unless the callback closes it.
                button.callback();
            });

            new Label(new Unit(16f), TextAlign.center)
                .SDF_SetThreshold(0.2f, 0.5f)
                .SetText(button.title).Style("width:100%;height:100%;center:0px;top:7px;color:#fff;").AppendTo(b);
               
            return b;
        }

        public override void Update() {
            base.Update();
            // Adds the frame time in seconds so BodyTap can tell how long the box has been open.
            this.delay += Time.deltaTime;
        }

        // Удалить
        public void Close() {
            this.Remove();
            // Unhooks BodyTap so the removed box no longer reacts to root taps.
            this.root.OnTap_Remove(BodyTap);
        }
    }


    public class NotEnoughtMoney : MessageBox {
        public NotEnoughtMoney(Durak.Table.Table table) : base("ОШИБКА") {

            new TexturedRect().SetTexture(LanteTra.CachManager.GetTexture("shared"), new StyleRect(274, 424, 352, 494, SUnit.pixel))
                .Style("width:78px;height:70px;center:0px;top:40px;z-index:10;")
                .AppendTo(this);

            new Label(new Unit(16f), TextAlign.center)
                .SDF_SetThreshold(0.2f, 0.5f)
                .SetText("Вам не хватает фишек, чтобы продолжить игру!\nПополните баланс или дождитесь ежедневного бонуса").Style("width:500px;height:50px;center:0px;top:125px;").AppendTo(this);
            
            // The first button closes the box. The second carries a 20px icon, passed as
            // addContent and placed at its right edge.
            CreateButtons(
                new MessageButton("Закрыть", Close),
                new MessageButton("Пополнить     ", () =>{
                },
                    new TexturedRect().SetTexture(LanteTra.CachManager.GetTexture("shared"), new StyleRect(14f, 57f, 34f, 77f, SUnit.pixel))
                    .Style("width:20px;height:20px;top:8px;right:5px;").SetName("fishka"))
                );
        }
    }
};
