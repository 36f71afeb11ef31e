/*
 * Shows the countdown for the current move as a bomb with a number and a wick, right of centre. On
 * each frame, Update works out the remaining seconds from the table's action timeout and the
 * server clock. It rewrites the number when the whole second changes, adds spark and fire effects
 * on entering the last five seconds, and shrinks the timer's height during them. When the time
 * runs out it asks the table to blow up the bomb at screenPosition once per countdown. A new
 * timeout above five seconds rearms it and cancels a blow-up that is still pending.
 */
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using LanteTra.UI.Animations;

using Durak.Table;

namespace Durak.UI {
    public class TableTimer : TexturedRect {
        Durak.Table.Table table;

        TexturedRect TimerBack;
        Label TimerLabel;
        
        TexturedRect Wick;
        
        /// <summary>
        /// Last whole second shown; it starts at -1, so the first frame always sets the label and,
        /// if more than 5 seconds remain, runs the rearm branch.
        /// </summary>
        int current_time;
        /// <summary>
        /// bombHasBeenPlanted allows one blow-up per countdown; detonation marks a pending blow-up
        /// that the two delayed timers check before acting.
        /// </summary>
        bool bombHasBeenPlanted;
        bool detonation;

        public UnityEngine.Vector2 screenPosition;

        fitilSpark fSpark;
        fitilFire fFire;

        public System.Action last5second;
        public System.Action first10second;

        public TableTimer(Durak.Table.Table tab) {
            Atlas atlas = Atlas.Get("game");
            this.table = tab;

            SetColor(new UnityEngine.Color(0, 0, 0, 0))
                .Style("width:0.1sh;height:0.318sh;bottom:0.354sh;center:0.23sh;")
                .SetName("Timer").AppendToRoot();

            this.TimerBack = new TexturedRect()
                .SetSprite(atlas["bomb"])
                .Style("bottom:0.001sh;left:0.009sh;z-index:2;")
                .SetName("TimerBack").AppendTo(this) as TexturedRect;

            this.TimerLabel = new Label(Font.Get("BlocExtCondC"), new Unit(0.035f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SetText("0").Style("center:0.002sh;top:0.035sh;color:#fff;")
                .AppendTo(TimerBack) as Label;
            TimerLabel.SDF_Effect_Stroke(new UnityEngine.Color(0f, 0.09f, 0f), 0.35f, 0.25f);

            // Bomb position in pixels, computed once here; center is measured in screen heights
            // from the middle, so with center 0.23 on a 1920x1080 screen, x = 0.21*1080 + 960 =
            // 1186.8.
            screenPosition = new UnityEngine.Vector2((center.value - 0.02f) * UnityEngine.Screen.height + (0.5f * UnityEngine.Screen.width), (this.bottom.value + TimerBack.height.value/2) * UnityEngine.Screen.height);

            this.Wick = new TexturedRect()
                .SetSprite(atlas["wick"])
                .Style("bottom:0.091sh;left:0.051sh;")
                .SetName("Wick").AppendTo(this) as TexturedRect;

            current_time = -1;
            bombHasBeenPlanted = true; 
            detonation = false;
        }

        public override void Update() {
            base.Update();

            if (table.gameInProgress) {
                // Seconds left as a fraction; for example, timeout 100, server time 97 and 400 ms
                // give 2.6.
                float time = table.actionTimeout - Application.serverTime - Application.localMillisecond*0.001f;
                if (time < 0) {
                    time = 0;
                    if (bombHasBeenPlanted) {
                        detonation = true;
                        new Timer(0.5f, () => {
                            if (detonation) { //Затычка для взвождения таймера, в случае, если кто-то походил
                                if (fSpark != null) { fSpark.Remove(); fSpark = null; }
                                if (fFire  != null) { fFire.Remove();  fFire = null; }
                                    
                                table.BlowUpTimerBomb(screenPosition);    
                            }                        
                        }, "BlowUpTimerBomb");

                        new Timer(0.6f, () => {
                            if (detonation) { //Затычка для взвождения таймера, в случае, если кто-то походил
                                detonation = false;
                                TimerBack.Hide(); Wick.Hide();
                            }          
                        }, "Hide_TimerBack");

                        bombHasBeenPlanted = false;
                    }
                }



                int sec = (int)time;
                if (current_time != sec) {
                    // Crossing from above 5 to 5 or less turns the number red and adds the wick
                    // effects.
                    if (current_time > 5 && sec <= 5) {
                        TimerLabel.Style("color:#ff5555;");
                        fSpark = new fitilSpark().Style("top:0sh;center:0.01sh;z-index:3;").SetName("Wick Fire").AppendTo(this) as fitilSpark;
                        fFire  = new fitilFire().Style("top:0sh;center:0.01sh;z-index:3;").SetName("Wick Fire").AppendTo(this) as fitilFire;
                    }

                    // Going back above 5 removes the effects, cancels a pending blow-up, rearms
                    // the bomb and restores the full height.
                    if (current_time <= 5 && sec > 5) {
                        if (fSpark != null) { fSpark.Remove(); fSpark = null; }
                        if (fFire  != null) { fFire.Remove();  fFire = null; }
                        detonation = false;
                        bombHasBeenPlanted = true;
                        TimerBack.Show(); Wick.Show();
                        TimerLabel.Style("color:#ffffff;");
                        Style("height:0.318sh;");
                    }

                    current_time = sec;
                    TimerLabel.SetText(current_time.ToString());
                }
                
                // Between 0 and 5 s, last5second fires every frame and the height shrinks linearly
                // from 0.318 sh toward 0.095 sh; at 2.6 s it is 0.095 + 0.52*0.223 ≈ 0.211 sh.
                if (time < 5.0f && time != 0) {
                    if (last5second != null) last5second();
                        Style("height:" + (0.095f + time/5f*(0.318f-0.095f)) + "sh;");
                }

                // first10second fires every frame while more than 5 whole seconds remain.
                if (sec > 5.0f && first10second != null) first10second ();                
            }
        }
    }
}
