/*
 * Runs the in-game phrase panel: six tiles hold the player's active phrases, a tap sends the
 * chosen phrase to the server, and a speech cloud shows a phrase next to a seat. The constructor
 * builds the panel hidden, shrinks long labels and wires each tile's tap to SayPhrase. Show, Hide
 * and OpenOrClose fade the panel and ignore calls while a fade runs. SayPhrase is rate-limited; it
 * calls the table.SayPhrase API, closes the panel, and half a second later shows the phrase in
 * seat 1 through ShowPhrase. ShowPhrase handles seats 1 to 4 and stacks overlapping clouds by
 * z-index.
 */
using System;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using LanteTra.UI.Animations;
using LanteTra.Net;
using LanteTra.Net.Request;
using Event = LanteTra.UI.Event;

using Durak.Progress;
using Durak.Collections;
using Durak.Collections.Phrases;


namespace Durak.UI {

    public class Table_Phrases {

        /// <summary>
        /// Panel holding the tiles; phrases[i] is the tile and phrasesLabel[i] its text for
        /// PlayerState.activePhrases[i], with i from 0 to 5.
        /// </summary>
        public TexturedRect Panel;
        
        Atlas game_atlas;
        Atlas atlas2;

        Font BlocExtCondC;

        public bool isOpen;
        /// <summary>
        /// True while a Show or Hide fade runs; both methods ignore calls until it is cleared.
        /// </summary>
        bool animProcess;

        public TexturedRect[] phrases = new TexturedRect[6];
        public Label[]        phrasesLabel = new Label[6];
        
        /// <summary>
        /// Server time of the last phrase sent, and the minimum gap between two phrases in the same
        /// units; LastUse starts at 0.
        /// </summary>
        private int LastUse;
        private int TimeOut = 5;

        /// <summary>
        /// messCount is the number of phrase clouds on screen; messLayer is the z-index given to
        /// the newest one.
        /// </summary>
        int messCount;
        int messLayer;

        public Table_Phrases() {
            game_atlas = Atlas.Get("game");
            atlas2 = Atlas.Get("mainmenu_2");

            BlocExtCondC = Font.Get("BlocExtCondC");

            //Взаимодействие
            Panel = new TexturedRect()
                .SetSprite(atlas2["gameitem_panel"])
                .Style("center:0px;bottom:0.11sh;z-index:30;")
                .SetName("gameitem_panel").AppendToRoot() as TexturedRect;


            //подложки для фразок
            phrases[0] = new TexturedRect()
                .SetSprite(game_atlas["phrase_back"])
                .Style("center:-0.182sh;middle:-0.038sh;")
                .SetName("phrases_1_back").AppendTo(Panel) as TexturedRect;

            // With the first tile, these form two rows of three: centres at -0.182, 0 and 0.182
            // sh, rows 0.038 sh above and below the panel middle, and z-index rising with the
            // index.
            phrases[1] = new TexturedRect()
                .SetSprite(game_atlas["phrase_back"])
                .Style("center:0sh;middle:-0.038sh;z-index:2;")
                .SetName("phrases_2_back").AppendTo(Panel) as TexturedRect;

            phrases[2] = new TexturedRect()
                .SetSprite(game_atlas["phrase_back"])
                .Style("center:0.182sh;middle:-0.038sh;z-index:3;")
                .SetName("phrases_3_back").AppendTo(Panel) as TexturedRect;

            phrases[3] = new TexturedRect()
                .SetSprite(game_atlas["phrase_back"])
                .Style("center:-0.182sh;middle:0.038sh;z-index:4;")
                .SetName("phrases_4_back").AppendTo(Panel) as TexturedRect;

            phrases[4] = new TexturedRect()
                .SetSprite(game_atlas["phrase_back"])
                .Style("center:0sh;middle:0.038sh;z-index:5;")
                .SetName("phrases_5_back").AppendTo(Panel) as TexturedRect;

            phrases[5] = new TexturedRect()
                .SetSprite(game_atlas["phrase_back"])
                .Style("center:0.182sh;middle:0.038sh;z-index:6;")
                .SetName("phrases_6_back").AppendTo(Panel) as TexturedRect;


            //Фразки
            phrasesLabel[0] = new Label(BlocExtCondC, new Unit(0.028f, SUnit.screenHeight), TextAlign.center, TextVAlign.middle, null)
                .SetLocalization(PhraseCollection.GetPhrase(PlayerState.activePhrases[0]).localID)
                .Style("width:0.155sh;center:0sh;middle:-0.02sh;color:#79577e;").AppendTo(phrases[0]).SetName("phraseLabel") as Label;
            phrasesLabel[0].SetLineHeight(0.85f);

            phrasesLabel[1] = new Label(BlocExtCondC, new Unit(0.028f, SUnit.screenHeight), TextAlign.center, TextVAlign.middle, null)
                .SetLocalization(PhraseCollection.GetPhrase(PlayerState.activePhrases[1]).localID)
                .Style("width:0.155sh;center:0sh;middle:-0.02sh;color:#79577e;").AppendTo(phrases[1]).SetName("phraseLabel") as Label;
            phrasesLabel[1].SetLineHeight(0.85f);

            phrasesLabel[2] = new Label(BlocExtCondC, new Unit(0.028f, SUnit.screenHeight), TextAlign.center, TextVAlign.middle, null)
                .SetLocalization(PhraseCollection.GetPhrase(PlayerState.activePhrases[2]).localID)
                .Style("width:0.155sh;center:0sh;middle:-0.02sh;color:#79577e;").AppendTo(phrases[2]).SetName("phraseLabel") as Label;
            phrasesLabel[2].SetLineHeight(0.85f);

            phrasesLabel[3] = new Label(BlocExtCondC, new Unit(0.028f, SUnit.screenHeight), TextAlign.center, TextVAlign.middle, null)
                .SetLocalization(PhraseCollection.GetPhrase(PlayerState.activePhrases[3]).localID)
                .Style("width:0.155sh;center:0sh;middle:-0.02sh;color:#79577e;").AppendTo(phrases[3]).SetName("phraseLabel") as Label;
            phrasesLabel[3].SetLineHeight(0.85f);

            phrasesLabel[4] = new Label(BlocExtCondC, new Unit(0.028f, SUnit.screenHeight), TextAlign.center, TextVAlign.middle, null)
                .SetLocalization(PhraseCollection.GetPhrase(PlayerState.activePhrases[4]).localID)
                .Style("width:0.155sh;center:0sh;middle:-0.02sh;color:#79577e;").AppendTo(phrases[4]).SetName("phraseLabel") as Label;
            phrasesLabel[4].SetLineHeight(0.85f);

            phrasesLabel[5] = new Label(BlocExtCondC, new Unit(0.028f, SUnit.screenHeight), TextAlign.center, TextVAlign.middle, null)
                .SetLocalization(PhraseCollection.GetPhrase(PlayerState.activePhrases[5]).localID)
                .Style("width:0.155sh;center:0sh;middle:-0.02sh;color:#79577e;").AppendTo(phrases[5]).SetName("phraseLabel") as Label;
            phrasesLabel[5].SetLineHeight(0.85f);


            //Работа со множественными строками
            for (int i = 0; i < 6; i++) {
                // Labels are sized by text length: up to 10 characters keep 0.028 sh, 11 to 29 use
                // 0.023 sh and 30 or more use 0.017 sh, each with its own vertical offset.
                if (phrasesLabel[i].text.Length > 10 && phrasesLabel[i].text.Length < 30) {
                    phrasesLabel[i].SetFontSize(new Unit(0.023f, SUnit.screenHeight));
                    phrasesLabel[i].Style("middle:-0.017sh;");
                } 
                if (phrasesLabel[i].text.Length >= 30) {
                    phrasesLabel[i].SetFontSize(new Unit(0.017f, SUnit.screenHeight));
                    phrasesLabel[i].Style("middle:-0.014sh;");
                }
            }


            //Обработка тапов по фразкам
            phrases[0].OnTap((Element s, Event e) => { SayPhrase(0); });
            phrases[1].OnTap((Element s, Event e) => { SayPhrase(1); });
            phrases[2].OnTap((Element s, Event e) => { SayPhrase(2); });
            phrases[3].OnTap((Element s, Event e) => { SayPhrase(3); });
            phrases[4].OnTap((Element s, Event e) => { SayPhrase(4); });
            phrases[5].OnTap((Element s, Event e) => { SayPhrase(5); });

            messCount = 0;
            messLayer = 100;
            animProcess = false;
            isOpen = false;
            // A zero-length fade-out starts the panel hidden, matching isOpen = false.
            Panel.FadeOut(0);
        }

        public void Show() {
            if (!isOpen && !animProcess) {
                animProcess = true;
                // isOpen turns true only when the fade-in ends, so a Hide during the fade is
                // ignored.
                Panel.FadeIn(0.3f, () => { isOpen = true; animProcess = false; });
                Panel.FadeInChildrenRecursively(0.3f);
            }
        }

        public void Hide() {
            if (isOpen && !animProcess) {
                animProcess = true;
                // isOpen drops at the start of the fade-out, so the panel counts as closed while
                // it is still fading.
                isOpen = false;
                Panel.FadeOut(0.3f, () => { animProcess = false; });
                Panel.FadeOutChildrenRecursively(0.3f);
            }
        }

        public void OpenOrClose() {
            if (isOpen) Hide();
            else Show();
        }



        public void SayPhrase(int index) {
            // Only tiles 0 to 5 exist.
            if (index < 0)   return;
            if (index > 5)   return;

            // At most one phrase per TimeOut: with LastUse at 100, calls at 101 to 104 return here
            // and a call at 105 goes through.
            if (Application.serverTime < LastUse + TimeOut) return;            
            LastUse = Application.serverTime;

            // The response is ignored; the local cloud below is shown without waiting for it.
            Api.Execute(
                "table.SayPhrase", 
                (ApiResponse res) => {},
                new QueryParam("id", PlayerState.activePhrases[index].ToString())
            );

            Hide();
            // The player's own phrase shows in seat 1, starting after the panel's 0.3 s fade-out
            // has finished.
            new Timer(0.5f, () => { ShowPhrase(1, PlayerState.activePhrases[index]); }, "SayPhrase");
        }

        public void ShowPhrase(int player_slot, int phrase_id) {
            UnityEngine.Debug.Log("ShowPhrase | player_slot: " + player_slot + ", phrase_id: " + phrase_id);
            // Seats outside 1 to 4 show nothing.
            if (player_slot < 1)  return;
            if (player_slot > 4)  return;


            //Проверка на существование фразы в коллекции
            Phrase phraseObj = new Phrase();
            // A lookup that throws only logs a warning; the default Phrase then goes to the
            // localization check below, which returns if its localID has no string.
            try {
                phraseObj = PhraseCollection.GetPhrase(phrase_id);
                
            } catch (Exception) {
                UnityEngine.Debug.LogWarning("WARNING: phrase: " + phrase_id + " is not exsist!");
            }

            if (!Localization.StringExists(phraseObj.localID)) {
                UnityEngine.Debug.LogWarning("WARNING: phrase_id: " + phrase_id + " is not exsist!");
                return;
            }

            var text = Localization.GetString(phraseObj.localID);


            //Автоматическая расстановка
            if (messCount == 0) messLayer = 100;
            else messLayer += 3;
            messCount ++;


            //Расстановка элементов фразки
            float rootPosX   = -0.15f, rootPosY   = 0.785f;
            float labelPosY  = -0.055f;
            float rotation   = -40f;
            float shiftPopY  = -0.05f;
            string cloudStyle = "center:0.07sh;bottom:0sh;";
            var sprite = game_atlas["phrase_cloud"];
                
            float delay    = 1f;
            float fontSize = 0.040f;

            switch (player_slot) {
                // Seats 2 to 4 sit along the top at -0.19, 0 and 0.19 sh. Each flips the sprite
                // vertically (seat 4 also horizontally), anchors the cloud by its top, pops
                // downward and stays 1.5 s.
                case 2:
                    rootPosX  = -0.19f;
                    rootPosY  = 0.05f; 
                    labelPosY = 0.007f;
                    sprite.FlopV();
                    cloudStyle = "center:0.07sh;top:0sh;";
                    rotation  = 40f;
                    shiftPopY = 0.05f;
                    delay     = 1.5f;
                    break;

                case 3:
                    rootPosX  = 0f;
                    rootPosY  = 0.058f; 
                    labelPosY = 0.007f;
                    sprite.FlopV();
                    cloudStyle = "center:0.07sh;top:0sh;";
                    rotation  = 40f;
                    shiftPopY = 0.05f;
                    delay     = 1.5f;
                    break;

                case 4:
                    rootPosX  = 0.19f;
                    rootPosY  = 0.05f; 
                    labelPosY = 0.007f;
                    sprite.FlopU();
                    sprite.FlopV();
                    cloudStyle = "center:-0.07sh;top:0sh;";
                    rotation  = -40f;
                    shiftPopY = 0.05f;
                    delay     = 1.5f;
                    break;
            }

            //при превышении текстом опр. профицита - уменьшаем
            if (text.Length > 23) {
                fontSize  = 0.03f;
                labelPosY += 0.005f;
            }



            // Производим построение фразки непосредственно
            var RootElement = new TexturedRect()
                .Style("center:" + rootPosX + "sh;top:" + rootPosY + "sh;z-index:" + messLayer + ";")
                .SetName("PhraseRootElement").AppendToRoot() as TexturedRect;

            var Cloud = new TexturedRect()
                .SetSprite(sprite)
                .Style(cloudStyle)
                .SetOuter()
                .SetName("Phrase Cloud").AppendTo(RootElement) as TexturedRect;


            var PhraseLabel = new Label(BlocExtCondC, new Unit(fontSize, SUnit.screenHeight), TextAlign.center, TextVAlign.middle, null)
                .SetText(text)
                .Style("width:0.22sh;center:0sh;middle:" + labelPosY + "sh;color:#79577e;").AppendTo(Cloud).SetName("Phrase") as Label;

            
            // Cloud and label start transparent, the label keeping its own colour, so the fade-ins
            // below reveal them.
            Cloud.SetColor(new UnityEngine.Color(1, 1, 1, 0));
            var c = PhraseLabel.color;
            PhraseLabel.SetColor(new UnityEngine.Color(c.r, c.g, c.b, 0));

            // The root starts tilted, then over 0.15 s it straightens, moves by shiftPopY and
            // scales from 0.5 to 1.07, and finally settles to scale 1 in 0.05 s.
            RootElement.rotationAngle = rotation;
            Cloud.FadeIn(0.15f);
            PhraseLabel.FadeIn(0.15f);
            RootElement.Animate(0.15f, () => {
                RootElement.Animate(0.05f, new Scale(new UnityEngine.Vector2(1, 1)));
            }, new Top(rootPosY + shiftPopY), new Rotate(0), new Scale(new UnityEngine.Vector2(0.5f, 0.5f), new UnityEngine.Vector2(1.07f, 1.07f)));
            
            // After delay seconds, both parts fade over 0.5 s; the root is removed and messCount
            // decremented only when the cloud's fade ends.
            new Timer(delay, () => { 
                PhraseLabel.FadeOut(0.5f);
                Cloud.FadeOut(0.5f, () => { 
                    RootElement.Remove(); 
                    messCount --; 
                });
            }, "remove_player_" + player_slot + "_say_phrase_" + phrase_id);
        }
    }
}
