/*
 * Builds a window that lists the most recent PVP winners with their rewards, followed by a
 * localized rules text. Every element is created once in the constructor. Each builder method adds
 * closures to onAppear and onDessapear, so its own labels and icons fade in and out together with
 * the window. The history rows are read from PlayerState.LastWinners at construction time, so an
 * already built window does not show later changes to that collection.
 */
using LanteTra.UI;
using LanteTra.UI.Font;
using Durak.Progress;
using UnityEngine;
using GUI = LanteTra.UI.GUI;
using Font = LanteTra.UI.Font.Font;

namespace Durak.UI.Windows
{
    public class PVP_StakeInfo : Window
    {
        Atlas atlas;
        Atlas shopAtlas;
        Font textFont;

        public PVP_StakeInfo() : base(new BackDefenition(0.04f, 0.941f, BackgroundStyle.dark_Blue), ShaderMode.blackHalfShadow, true)
        {
            // Init has to run first, because the history rows use textFont and shopAtlas.
            Init();
            CreateHistory();
            CreateRules();
        }

        void Init()
        {
            atlas = Atlas.Get("mainmenu");
            shopAtlas = Atlas.Get("shop");

            textFont = Font.Get("BlocExtCondC");
        }

        void CreateHistory()
        {
            CreateHistoryTitle();
            CreateHistoryCanvas();
        }

        void CreateHistoryTitle()
        {
            ScreenHeight fontSize = GUI.active.screenType == ScreenType.normal ? new ScreenHeight(0.037f) : new ScreenHeight(0.034f);
            // The title is created hidden. The onAppear closure fades it in and applies the drop
            // shadow only after the fade finishes; onDessapear removes the shadow before fading
            // out.
            var title = new LanteTra.UI.Label(fontSize, TextAlign.center, TextVAlign.top)
                .SetLocalization("pvp.last_winner_title")
                .SetName("title")
                .Style("width:100%;center:0.0sh;top:0.0152sh;z-index:10;")
                .AppendTo(background).Hide() as LanteTra.UI.Label;

            onAppear += () =>
                {
                    title.FadeIn(0.2f, () => title.SDF_Effect_DropShadow(Color.black, 0, 0.48f, Vector2.zero));
                };
            onDessapear += () => title.SDF_Effect_None().FadeOut(0.12f);
        }

        void CreateHistoryCanvas()
        {
            // The two column headers share this canvas with the rows, and the rows start below
            // them at firstItemTop.
            Canvas historyCanvas = CreateCanvas(0.075f, 0.562f, CanvasStyle.beige);

            float screenHeight = GUI.active.screenHeight;        

            int i = 0;
            // Row offsets are rounded to whole pixels, since (int)(x + 0.5) rounds a positive
            // value to the nearest integer. On a 1080 px screen the first row sits at (int)59.9 =
            // 59 and rows are (int)52.34 = 52 apart, so the third row (i = 2) is at 59 + 104 =
            // 163.
            float firstItemTop = (int)(0.055f * screenHeight + 0.5f);
            float itemPadding = (int)(0.048f * screenHeight + 0.5f);

            var title_name = new LanteTra.UI.Label(textFont, new ScreenHeight(0.025f), TextAlign.left, TextVAlign.top)
                .SetLocalization("pvp.name")
                .Style("width:0.4sh;center:0.01sh;top:0.01sh;color:#593e6a;z-index:10;")
                .AppendTo(historyCanvas)
                .SetName("title_name") as LanteTra.UI.Label;
            var title_reward = new LanteTra.UI.Label(textFont, new ScreenHeight(0.025f), TextAlign.center, TextVAlign.top)
                .SetLocalization("pvp.reward")
                .Style("width:0.4sh;center:0.13sh;top:0.01sh;color:#593e6a;z-index:10;")
                .AppendTo(historyCanvas)
                .SetName("title_reward") as LanteTra.UI.Label;

            // Rows follow the enumeration order of LastWinners. Each entry's Key is shown as the
            // numbered name, and its Value as the reward next to a gold icon.
            foreach (var winner in PlayerState.LastWinners)
            {
                var winner_name = new LanteTra.UI.Label(textFont, new ScreenHeight(0.025f), TextAlign.left, TextVAlign.top)
                    .SetText((i+1) + ". " + winner.Key, false)
                    .Style("width:0.4sh;center:0.01sh;color:#593e6a;z-index:10;")
                    .AppendTo(historyCanvas) as LanteTra.UI.Label;
                var winner_reward = new LanteTra.UI.Label(textFont, new ScreenHeight(0.026f), TextAlign.left, TextVAlign.top)
                    .SetText(winner.Value.ToString(), false)
                    .Style("width:0.4sh;center:0.32sh;z-index:10;")
                    .AppendTo(historyCanvas) as LanteTra.UI.Label;
                var gold_icon = new LanteTra.UI.TexturedRect()
                    .SetSprite(shopAtlas["gold_image"])
                    .Style("center:0.1sh;z-index:10;")
                    .AppendTo(historyCanvas) as LanteTra.UI.TexturedRect;

                // Name, reward and icon of one row share the same top, so each row is laid out in
                // one line.
                float curentTop = firstItemTop + (itemPadding * i);
                
                winner_name.top = new Unit(curentTop);
                winner_reward.top = new Unit(curentTop);
                // The icon is nudged down by a thousandth of the screen height, about 1 px on a
                // 1080 px screen.
                gold_icon.top = new Unit(curentTop + screenHeight * 0.001f);
                
                winner_reward.SDF_Effect_Stroke(new Color(0, 0, 0), 0.3f, 0.2f);

                // The labels are declared inside the loop, so each pair of closures captures its
                // own row's elements rather than the last row's.
                onAppear += () =>
                {
                    winner_name.FadeIn(0.2f);                    
                    winner_reward.FadeIn(0.2f);
                    gold_icon.FadeIn(0.2f);
                };
                onDessapear += () =>
                {
                    winner_name.FadeOut(0.12f);                    
                    winner_reward.FadeOut(0.12f);
                    gold_icon.FadeOut(0.12f);
                };
                
                i++;

                // The list stops after ten rows. With fewer entries the loop ends with the
                // collection, and only those rows are built.
                if(i == 10)
                {
                    break;
                }
            }

            // The column headers fade with the rows.
            onAppear += () => { title_name.FadeIn(0.2f); title_reward.FadeIn(0.2f); };
            onDessapear += () => { title_name.FadeOut(0.12f); title_reward.FadeOut(0.12f); };
        }

        void CreateRules()
        {
            CreateRulesTitle();
            CreateRulesCanvas();
        }

        void CreateRulesTitle()
        {
            ScreenHeight fontSize = GUI.active.screenType == ScreenType.normal ? new ScreenHeight(0.037f) : new ScreenHeight(0.034f);
            var title = new LanteTra.UI.Label(fontSize, TextAlign.center, TextVAlign.top)
                .SetLocalization("pvp.rules_title")
                .SetName("title")
                .Style("width:100%;center:0px;top:0.642sh;z-index:10;")
                .AppendTo(background).Hide() as LanteTra.UI.Label;

            onAppear += () =>
                {
                    title.FadeIn(0.2f, () => title.SDF_Effect_DropShadow(Color.black, 0, 0.48f, Vector2.zero));
                };
            onDessapear += () => title.SDF_Effect_None().FadeOut(0.12f);
        }

        void CreateRulesCanvas()
        {
            Canvas rulesCanvas = CreateCanvas(0.697f, 0.234f, CanvasStyle.beige);

            ScreenHeight fontSize = GUI.active.screenType == ScreenType.normal ? new ScreenHeight(0.032f) : new ScreenHeight(0.029f);
            var content = new LanteTra.UI.Label(textFont, fontSize, TextAlign.left, TextVAlign.top)
                .SetLocalization("pvp.rules_text")
                .Style("width:100%;pixel-correction:0,0.02,0,0.02#sh;center:0sh;top:0.02sh;color:#593e6a;z-index:10;")
                .AppendTo(rulesCanvas)
                .SetName("title_name") as LanteTra.UI.Label;
        }
    }

}
