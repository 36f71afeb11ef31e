/*
 * Builds the settings window with three stacked sections: sound volume, language choice and
 * account information. SoundController pairs a title with a SettiningFloatSlider, and each slider
 * change is applied to the live audio manager and saved to Config.audio at once.
 * LanguageController shows one LangItem flag per language code and moves a 1-based selection with
 * two arrow buttons. Its SwitchLanguage reloads localization, stores the choice and re-shades the
 * flags. SettingsWindow builds each section in its constructor and wires the fade-in and fade-out
 * of every part to its own onAppear and onDessapear events.
 */
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using LanteTra.UI.Advanced;
using Durak.Progress;
using UnityEngine;
using GUI = LanteTra.UI.GUI;
using Font = LanteTra.UI.Font.Font;
using Rect = LanteTra.UI.Rect;

namespace Durak.UI.Windows.Settings
{
    /// <summary>
    /// Shows the flag for one language code, or a white box labelled with the code when the
    /// mainmenu atlas has no sprite named flag_ plus the code. A full-size shadow rect covers the
    /// item and marks whether it is selected.
    /// </summary>
    internal class LangItem : TexturedRect
    {
        public TexturedRect shadow;
        public string Prefix;

        public LangItem(string localPrefix)
        {
            var atlas = Atlas.Get("mainmenu");
            Prefix = localPrefix;
            if (atlas.ContainsSprite("flag_" + localPrefix))
            {
                this.SetSprite(atlas["flag_" + localPrefix])
                    .Style(
                        "top:0.01sh;"
                    )
                    .SetName("flag_" + localPrefix);
            }
            else
            {
                Debug.LogWarning("Not Contains Sprite 'flag_" + localPrefix + "'");
                this.SetColor(new Color(1, 1, 1, 1))
                    .Style(
                        "top:0.01sh;" +
                        "width:0.055sh;" +
                        "height:0.049sh;"
                    )
                    .SetName("flag_" + localPrefix + " NOT SPRITE");
                var langPrefLabel = new LanteTra.UI.Label(new Unit(0.04f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetText(localPrefix, false)
                    .Style("width:100%;height:100%;center:0sh;top:0sh;color:#000;")
                    .AppendTo(this)
                    .SetName("langPrefLabel_" + localPrefix) as LanteTra.UI.Label;
            }
            // The shadow is a full-size child of the item; Active and Deactive change only its
            // colour.
            shadow = new TexturedRect()
                .Style(
                    "top:0sh;" +
                    "center:0sh;" +
                    "width:100%;" +
                    "height:100%;"
                )
                .SetName("shadow")
                .AppendTo(this) as TexturedRect;
        }

        public void Active()
        {
            // A fully transparent shadow leaves the flag at full brightness, while Deactive uses
            // 60% opaque black to dim it.
            shadow.SetColor(new Color(0, 0, 0, 0));
        }

        public void Deactive()
        {
            shadow.SetColor(new Color(0, 0, 0, 0.6f));
        }
    }

    /// <summary>
    /// Language picker built from the codes passed in. curentLangNum is the 1-based position of the
    /// current language in Langs, and 0 means Localization.prefix matched none of them.
    /// </summary>
    internal class LanguageController : Rect
    {
        private LanteTra.UI.Label buttonLangLabel;
        private System.Collections.Generic.List<LangItem> langItems;
        private int curentLangNum;
        private string[] Langs;
        private int langCount;

        /// <summary>
        /// The field is static, so every LanguageController shares one subscriber list.
        /// SwitchLanguage invokes it with the new code after the localization is reloaded.
        /// </summary>
        public static System.Action<string> onSwitchLanguage;

        public LanguageController(params string[] langs)
        {
            var atlas = LanteTra.UI.Atlas.Get("mainmenu");
            var font = LanteTra.UI.Font.Font.Get("BlocExtCondC");
            Langs = langs;
            langCount = langs.Length;

            Style("width:0.5sh;" +
                "height:0.13sh;" +
                "center:0sh;" +
                "z-index:5;"
                )
                .SetName("Language BLOCK");

            buttonLangLabel = new LanteTra.UI.Label(new Unit(0.04f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SetLocalization("settings.language", false)
                .Style("width:100%;" +
                    "height:100%;" +
                    "center:0sh;" +
                    "top:0.07sh;" +
                    "color:#1b4669;")
                .AppendTo(this)
                .SetName("buttonLangLabel") as LanteTra.UI.Label;

            // Left arrow stops at the first language, and does nothing while curentLangNum is 0
            // (current language not listed).
            var leftButton = new LeftSimpleButton(() => 
            {
                if (curentLangNum <= 1)
                    return;
                curentLangNum--;
                SwitchLanguage();
            })
                .Style("top:0.1sh;center:-0.15sh;")
                .AppendTo(this) as LeftSimpleButton;
            // The right arrow stops at the last language. From 0 it moves to the first language
            // and switches to it.
            var rightButton = new RightSimpleButton(() =>
            {
                if (curentLangNum == langCount)
                    return;
                curentLangNum++;
                SwitchLanguage();
            })
                .Style("top:0.1sh;center:0.15sh;")
                .AppendTo(this) as RightSimpleButton;
            curentLangNum = 0;
            langItems = new System.Collections.Generic.List<LangItem>();
            // Items are spaced 0.07 sh apart and centred as a group. With 2 codes startLeft is
            // -0.035, which puts them at -0.035 and 0.035; with 3 codes they sit at -0.07, 0 and
            // 0.07.
            for(int i = 0; i < langCount; i++)
            {
                float paddingBetween = 0.07f;
                float startLeft = -(langCount - 1) * paddingBetween / 2;
                float centerPos = startLeft + i * paddingBetween;
                langItems.Add(new LangItem(langs[i])
                    .Style("center:" +
                        centerPos +
                        "sh;"
                    )
                    .AppendTo(this) as LangItem);
                // The item whose code equals Localization.prefix is lit and sets the index. If
                // codes repeat, the last match wins.
                if (Localization.prefix == langs[i])
                {
                    langItems[i].Active();
                    curentLangNum = i + 1;
                }
                else
                    langItems[i].Deactive();
            }
            // This only logs a warning. curentLangNum stays 0, and every flag stays dimmed.
            if (curentLangNum == 0)
                Debug.LogWarning("Текущий язык не задан в LanguageSettings.langs[]");
        }

        /// <summary>
        /// Applies the language at curentLangNum. It loads strings from local/&lt;code&gt;/GUI/,
        /// calls Label.LanguageChanged, notifies onSwitchLanguage and stores the code in
        /// PlayerPrefs under "language". Only then does it light the selected flag and dim the
        /// others. Example with ru and en while en is current (index 2): the left arrow makes the
        /// index 1, so Langs[0], ru, is loaded.
        /// </summary>
        public void SwitchLanguage()
        {
            // curentLangNum is 1-based, hence the - 1.
            string CurrentLang = Langs[curentLangNum - 1];
            Debug.Log("SwitchLanguage -> curentLangNum: " + curentLangNum + " | " + CurrentLang);
            string langdir = "local/" + CurrentLang + "/GUI/";
            Localization.ParceResourceFolder(CurrentLang, langdir);
            LanteTra.UI.Label.LanguageChanged();
            if (onSwitchLanguage != null)
                onSwitchLanguage(CurrentLang);
            UnityEngine.PlayerPrefs.SetString("language", CurrentLang);
            // переключатель для флагов
            for (int i = 0; i < langCount; i++)
            {
                if (curentLangNum == i + 1)
                    langItems[i].Active();
                else
                    langItems[i].Deactive();
            }
        }

        public void Appear()
        {
            FadeInRecursively(0.2f);
        }

        public void Dessapear()
        {
            FadeOutRecursively(0.12f);
        }
    }

    /// <summary>
    /// One volume row for music or effects. The type picks the starting value from Config.audio,
    /// the localized title key and the runner sprite. A type not matched by the switch keeps 0, an
    /// empty title and a default sprite.
    /// </summary>
    public class SoundController : Rect
    {
        public SoundController(ControllerType type)
        {
            var atlas = Atlas.Get("mainmenu");

            float val = 0;
            string title = string.Empty;
            AtlasSprite runnerSprite = new AtlasSprite();

            switch (type)
            {
                case ControllerType.effects:
                    val = Config.audio.effects;
                    title = "settings.effects.title";
                    runnerSprite = atlas["slider_effects"];
                    break;
                case ControllerType.music:
                    val = Config.audio.music;
                    title = "settings.music.title";
                    runnerSprite = atlas["slider_sound"];
                    break;
            }

            Style("center:0sh;" +
                "width:0.45sh;" +
                "height:0.12sh;" +
                "z-index:5;"
                );

            this.SetName("Sound");

            var soundTitle = new LanteTra.UI.Label(new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SetLocalization(title, false)
                .Style("top:0sh;" +
                    "center:0sh;" +
                    "color:#1b4669;"
                )
                .AppendTo(this)
                .SetName("soundTitle") as LanteTra.UI.Label;

            var soundProgressBlue = new TexturedRect()
                .SetSprite(atlas["set_progress_blue"])
                .Style(
                    "center:0sh;" +
                    "top:0.057sh;"
                )
                .SetName("soundProgressBlue")
                .AppendTo(this) as TexturedRect;

            var soundMinus = new LanteTra.UI.Label(new Unit(0.075f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SetText("-", false)
                .Style("top:0.021sh;" +
                    "center:-0.207sh;" +
                    "color:#1b4669;"
                )
                .AppendTo(this)
                .SetName("soundMinus") as LanteTra.UI.Label;
            var soundPlus = new LanteTra.UI.Label(new Unit(0.075f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SetText("+", false)
                .Style("top:0.021sh;" +
                    "center:0.207sh;" +
                    "color:#1b4669;"
                )
                .AppendTo(this)
                .SetName("soundPlus") as LanteTra.UI.Label;

            // The slider range is 0 to 1, starting at the saved volume.
            var slider = new SettiningFloatSlider(0f, 1f, val, runnerSprite);
            slider.Style("center:0sh;" +
                "top:0.058sh;" +
                "width:0.346sh;" +
                "z-index:2;"
                ).AppendTo(this);
            // The closure captures type, so each slider writes only its own volume. It sets the
            // live manager value first, then the config field, and saves the config each time
            // onChange fires.
            slider.onChange += (s, v) =>
            {
                switch (type)
                {
                    case ControllerType.effects:
                        SoundManager.interfaceVolume = v;
                        Config.audio.effects = v;
                        break;
                    case ControllerType.music:
                        MusicManager.globalVolume = v;
                        Config.audio.music = v;
                        break;
                }

                Config.audio.Save();
            };
        }
        public void Appear()
        {
            FadeInRecursively(0.2f);
        }

        public void Dessaear()
        {
            FadeOutRecursively(0.12f);
        }
    }

    /// <summary>
    /// A FloatSlider preset with the green fill sprite from the mainmenu atlas and the runner
    /// sprite passed in. The stretch and runner offsets are given in screen heights.
    /// </summary>
    public class SettiningFloatSlider : FloatSlider {
        Atlas atlas;

        public SettiningFloatSlider(float min, float max, float current, AtlasSprite runnerSprite) : base(min, max, current)
        {

            atlas = Atlas.Get("mainmenu");
            SetStretch( 
                new ScreenHeight(0.015f), 
                new ScreenHeight(0.027f), 
                atlas["set_progress_green"], 
                new Unit(21f));
            SetRunner(new ScreenHeight(-0.017f), runnerSprite);
            SetOuter(true, null);
            stretching = true;
        }
    }
    
    public class SettingsWindow : Window
    {
        Atlas atlas;
        Font textFont;

        public SettingsWindow() : base(new BackDefenition(0.05f, 0.922f, BackgroundStyle.dark_Blue), ShaderMode.blackHalfShadow, true)
        {
            // Init has to run before the sections, because CreateAuthCanvas uses textFont.
            Init();
            CreateSoundSection();
            CreateLanguageSection();
            CreateAuthSection();
        }

        void Init()
        {
            atlas = Atlas.Get("mainmenu");

            textFont = Font.Get("BlocExtCondC");
        }

        void CreateSoundSection()
        {
            CreateSoundTitle();
            CreateSoundCanvas();
        }

        void CreateSoundTitle()
        {
            ScreenHeight fontSize = GUI.active.screenType == ScreenType.normal ? new ScreenHeight(0.037f) : new ScreenHeight(0.033f);
            // Section titles are created hidden and faded in by onAppear, with the drop shadow
            // added only once the fade completes. onDessapear removes the shadow before fading
            // out, and the language and auth titles follow the same pattern.
            var title = new LanteTra.UI.Label(fontSize, TextAlign.center, TextVAlign.top)
                .SetLocalization("settings.title")
                .SetName("title")
                .Style("width:100%;center:0px;top:0.0161sh;z-index:10;")
                .AppendTo(background).Hide() as LanteTra.UI.Label;

            onAppear += () =>
                {
                    title.FadeIn(0.2f, () => title.SDF_Effect_DropShadow(Color.black, 0, 0.48f, Vector2.zero));
                };
            onDessapear += () => title.SDF_Effect_None().FadeOut(0.12f);
        }

        void CreateSoundCanvas()
        {
            Canvas soundCanvas = CreateCanvas(0.075f, 0.255f, CanvasStyle.beige);

            // Music sits above effects, at 0.01 and 0.13 sh. Each controller fades its whole
            // subtree of children through its Appear and Dessaear.
            var musicController = new SoundController(ControllerType.music);
            musicController.Style("top:0.01sh;").AppendTo(soundCanvas);

            var effectController = new SoundController(ControllerType.effects);
            effectController.Style("top:0.13sh;").AppendTo(soundCanvas);

            onAppear += () =>
                {
                    effectController.Appear();
                    musicController.Appear();
                };
            onDessapear += () =>
                {
                    effectController.Dessaear();
                    musicController.Dessaear();
                };
        }

        void CreateLanguageSection()
        {
            CreateLanguageTitle();
            CreateLanguageCanvas();
        }

        void CreateLanguageTitle()
        {
            ScreenHeight fontSize = GUI.active.screenType == ScreenType.normal ? new ScreenHeight(0.037f) : new ScreenHeight(0.033f);
            var title = new LanteTra.UI.Label(fontSize, TextAlign.center, TextVAlign.top)
                .SetLocalization("settings.title.lang")
                .SetName("title")
                .Style("width:100%;center:0px;top:0.335sh;z-index:10;")
                .AppendTo(background).Hide() as LanteTra.UI.Label;

            onAppear += () =>
                {
                    title.FadeIn(0.2f, () => title.SDF_Effect_DropShadow(Color.black, 0, 0.48f, Vector2.zero));
                };
            onDessapear += () => title.SDF_Effect_None().FadeOut(0.12f);
        }

        void CreateLanguageCanvas()
        {
            Canvas langCanvas = CreateCanvas(0.39f, 0.22f, CanvasStyle.beige);
            
            // The offered languages are fixed here. Their order sets both the flag order and the
            // 1-based indices that the arrows step through.
            var langController = new LanguageController(new string[] { "ru", "en" });
            langController.Style("top:0.048sh;").AppendTo(langCanvas);

            onAppear += () =>
                {
                    langController.FadeIn(0.2f);
                };
            onDessapear += () =>
                {
                    langController.FadeOut(0.12f);
                };
        }

        void CreateAuthSection()
        {
            CreateAuthTitle();
            CreateAuthCanvas();
        }

        void CreateAuthTitle()
        {
            ScreenHeight fontSize = GUI.active.screenType == ScreenType.normal ? new ScreenHeight(0.037f) : new ScreenHeight(0.033f);
            var title = new LanteTra.UI.Label(fontSize, TextAlign.center, TextVAlign.top)
                .SetLocalization("settings.title.auth")
                .SetName("title")
                .Style("width:100%;center:0px;top:0.615sh;z-index:10;")
                .AppendTo(background).Hide() as LanteTra.UI.Label;

            onAppear += () =>
                {
                    title.FadeIn(0.2f, () => title.SDF_Effect_DropShadow(Color.black, 0, 0.48f, Vector2.zero));
                };
            onDessapear += () => title.SDF_Effect_None().FadeOut(0.12f);
        }

        void CreateAuthCanvas()
        {
            Canvas authCanvas = CreateCanvas(0.67f, 0.24f, CanvasStyle.beige);

            var info_label = new LanteTra.UI.Label(textFont, new ScreenHeight(0.021f), TextAlign.center, TextVAlign.top)
                .SetLocalization("settings.auth.info")
                .Style("width:100%;center:0sh;top:0.02sh;color:#45626c;pixel-correction:0,0.02,0,0.02#sh;")
                .SetName("info_label")
                .AppendTo(authCanvas) as LanteTra.UI.Label;

            var buttonGPG = new Button("settings.auth.connect", () =>
            {
            }, ButtonStyle.auth_GPG);
            // The button is hidden when built and depends on the onAppear closure calling its
            // Appear.
            buttonGPG
                .Style("center:0px;top:0.13sh;")
                .Hide()
                .AppendTo(authCanvas);

            // PlayerState.userID is read once here, so the label keeps the value it had when the
            // window was built.
            var ID_label = new LanteTra.UI.Label(textFont, new ScreenHeight(0.021f), TextAlign.center, TextVAlign.top)
                .SetText(PlayerState.userID, false)
                .Style("width:0.4sh;center:0.0sh;top:0.19sh;color:#45626c;z-index:10;")
                .SetName("ID_label")
                .AppendTo(authCanvas) as LanteTra.UI.Label;

            onAppear += () =>
                {
                    buttonGPG.Appear();
                    ID_label.FadeIn(0.2f);
                    info_label.FadeIn(0.2f);

                };
            onDessapear += () =>
                {
                    buttonGPG.Desappear();
                    ID_label.FadeOut(0.12f);
                    info_label.FadeOut(0.12f);
                };
        }
    }
}
