/*
 * Builds the main menu screen. The constructor lays down a background and registers an exit prompt
 * for the escape action; showEnterNameWindow and showMainMenu build the rest later. The name
 * window checks the typed name and the chosen gender before sending them to the server through
 * player.SetPlayerName. On success, EnterNameCallBack stores the returned name and avatar, removes
 * that window and calls showMainMenu. showMainMenu fills a five-page slider with one section per
 * page and keeps Sections, currentPageIdex and the slider in step, closing the old section and
 * activating the new one on each page change.
 */
namespace Durak.UI {
    using UnityEngine;
    using LanteTra.UI;
    using System.Collections.Generic;
    using LanteTra.UI.Font;
    using LanteTra.UI.Advanced;
    using System.Text.RegularExpressions;
    using LanteTra.UI.Layouts;
    using Durak.Progress;
    using LanteTra.UI.Animations;
    using Durak.UI.Windows;
    using Durak.Content;
    using LanteTra.UI.Touches;
    using Durak.Table;
    using Durak.UI.Sections;
    using Durak.UI.Sections.PVP;
    using Durak.UI.Sections.Character;
    using Durak.UI.Sections.Shop;
    using LanteTra.Net.Request;
    using LanteTra.UI.Pointing;
    using Durak.Shop;
    using LanteTra.Serialize;
    using Rect = LanteTra.UI.Rect;
    using Font = LanteTra.UI.Font.Font;
    using Color = UnityEngine.Color;
    using Texture = UnityEngine.Texture;

    public class MainMenuGUI : LanteTra.UI.GUI {
        /// <summary>
        /// Must match the five sections created in showMainMenu, since it sizes both the Sections
        /// array and the PageSlider.
        /// </summary>
        private const int pageCount = 5;

        public LanteTra.UI.Advanced.PageSlider MainMenuSlider;
        public LanteTra.UI.Rect BottomPanelBack;
        public TopBar topBar;
        /// <summary>
        /// Indexed by slider page: 0 shop, 1 character, 2 PVP, 3 stakes, 4 chest. Only showMainMenu
        /// fills it, so the entries stay null until it runs.
        /// </summary>
        public Section[] Sections= new Section[pageCount];

        private Atlas atlas;
        private Atlas atlas2;
        private Atlas char_atlas;

        private TexturedRect Background;
        private TexturedRect TopBar_BG;
        private Rect EnterName;
        private Label errorLabel;
        public MainMenuPageSwitcher MainMenu;

        /// <summary>
        /// Tracks the slider's current page so the page-change handler knows which section to
        /// close. It reads 2 once showMainMenu has run.
        /// </summary>
        public int currentPageIdex = 0;

        Font BlocExtCondC;

        public System.Action onButtonBack = null;

        /// <summary>
        /// True means the male avatar is chosen, false the female one; it is sent to the server as
        /// the gender parameter.
        /// </summary>
        private bool gender;
        /// <summary>
        /// While true, both avatar tap handlers ignore taps. The completion callback of the shrink
        /// animation sets it back to false.
        /// </summary>
        private bool genderSwitch;

        public MainMenuGUI(LanteTra.Environment environment): base(environment) {
            atlas = Atlas.Get("mainmenu");
            atlas2 = Atlas.Get("mainmenu_2");
            char_atlas=Atlas.Get("character");
            BlocExtCondC = Font.Get("BlocExtCondC");

            Texture texture = Resources.Load<Texture2D>("texture/background");
            // Square 1sh by 1sh background anchored to the left edge and vertically centred.
            // showMainMenu later parents the top-bar shadow to it.
            Background = new TexturedRect().SetTexture(texture).Style("height:1sh;width:1sh;left:0sh;middle:0sh;").SetName("Background").AppendTo(this.rootNode) as TexturedRect;

            // Registers the exit prompt with the environment's escape handling; the prompt method
            // returns false to that handler.
            environment.PushEscapeAction(this.CloseAplication);

        }

        public bool CloseAplication ()
        {
            // Asks for confirmation: OK quits the application, while Cancel only closes the
            // window.
            MessageWindow Mess = new MessageWindow("message.title3", "message.text3", true);
            Mess.CreateButton("button.ok", () => {
                Application.Quit();
                Mess.Close();
            }, ButtonStyle.window_blue);

            Mess.CreateButton("button.cancel", () => {        
            Mess.Close();
            }, ButtonStyle.window_blue);

            return false;
        }

        public void showMainMenu()
        {
            Texture texture = Resources.Load<Texture2D>("texture/topbar_back");
            TopBar_BG = new TexturedRect().SetSprite(atlas["top_shadow"], SpriteSetMode.textureAndSize, 0, 0).Style("width:100%;left:0sh;top:0sh;z-index:28;").SetName("TopBar_Background").AppendTo(Background) as TexturedRect;

            MainMenuSlider = new LanteTra.UI.Advanced.PageSlider(pageCount).Style("width:100%;height:100%;z-index:2;").SetName("MainMenuPageSlider").AppendTo(rootNode) as LanteTra.UI.Advanced.PageSlider;
            // Opens on page 2, matching Sections[2].Activate() below.
            MainMenuSlider.ShowPage(2);

            // The page switcher gets both the slider it drives and the background.
            MainMenu = new MainMenuPageSwitcher(MainMenuSlider,Background);
            MainMenu.AppendTo(rootNode);
            Rect Page1 = MainMenuSlider.GetPage(0);
            Rect Page2 = MainMenuSlider.GetPage(1);
            Rect Page3 = MainMenuSlider.GetPage(2);
            Rect Page4 = MainMenuSlider.GetPage(3);
            Rect Page5 = MainMenuSlider.GetPage(4);
            Sections[0] = new Shop_Section().SetName("Shop Section").AppendTo(Page1) as Shop_Section;
            Sections[1] = new Character_Section().SetName("Char Section").AppendTo(Page2) as Character_Section;
            Sections[2] = new PVP_Section().SetName("PVP Section").AppendTo(Page3) as PVP_Section;
            Sections[3] = new PVP_Stakes().SetName("PVP PVP_Stakes").AppendTo(Page4) as PVP_Stakes;
            Sections[4] = new ChestSection().SetName("ChestSection").AppendTo(Page5) as ChestSection;
            // Only the starting page's section is activated here; the other sections are activated
            // when the slider moves to them.
            Sections[2].Activate();

            topBar = new TopBar().AppendTo(rootNode) as TopBar;

            // Read after ShowPage(2), so the handler's first close targets the page actually on
            // screen.
            currentPageIdex = MainMenuSlider.curentPageIndex;
            // On each page change, the previous section is closed before the index moves, and then
            // the new one is activated. For example, sliding from page 2 to page 3 closes
            // PVP_Section and activates PVP_Stakes.
            MainMenuSlider.onPageChangingStarted += (s, p) => {
                Sections [currentPageIdex].sectionIsClosed();
                this.currentPageIdex = p;
                Sections [currentPageIdex].Activate();
            };

            // Jackpot wins reported by PlayerState open JackpotWinWindow with the amounts.
            PlayerState.onJackpotWin += JackpotWinWindow;
        }
        /// <summary>
        /// Shows the coming-soon window at most once every 7200 time units of
        /// LanteTra.Application.localTime. The stamp is written before the window opens, so a
        /// window cancelled during the 0.5 second delay still counts as shown.
        /// </summary>
        public void showComingSoonWindow()
        {
            int timeLimit = 7200;
            int lastTime = 0;
            // With no stored stamp, lastTime stays 0, so the window shows as soon as localTime
            // passes 7200.
            if (PlayerPrefs.HasKey("lastShowComingSoonWindow"))
                lastTime = int.Parse(PlayerPrefs.GetString("lastShowComingSoonWindow"));

            if (LanteTra.Application.localTime > lastTime + timeLimit)
            {
                PlayerPrefs.SetString("lastShowComingSoonWindow", LanteTra.Application.localTime.ToString());
                new LanteTra.Timer(0.5f, () => {  new Windows.ComingSoonWindow(); }, "showComingSoonWindow");
            }
        }
        
        /// <summary>
        /// Builds the jackpot popup: a localized heading, then two lines formatted with the jackpot
        /// amount and the score, placed at increasing top offsets.
        /// </summary>
        public void JackpotWinWindow(int jackpot, int curent_gold, int score)
        {
            InfoWindow JackpotWindow = new InfoWindow("pvp.jackpot").AppendToRoot() as InfoWindow;

            Label win_label1 = new Label(new Unit(0.04f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetLocalization("pvp.jackpot_win1").
                                   Style("width:0.4sh;center:0.01sh;top:0.33sh;color:#ffff00;z-index:4;").AppendTo(JackpotWindow).SetName("win_label1") as Label;
            // All three labels get the same brown stroke.
            win_label1.SDF_Effect_Stroke(new Color(0.3686f, 0.18f, 0.02745f), 0.218f, 0.535f);

            Label win_label2 = new Label(new Unit(0.03f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(LanteTra.Localization.GetFormatetString("pvp.jackpot_win2", jackpot)).
                                   Style("width:0.4sh;center:0.01sh;top:0.40sh;color:#ffffff;z-index:4;").AppendTo(JackpotWindow).SetName("win_label2") as Label;
            win_label2.SDF_Effect_Stroke(new Color(0.3686f, 0.18f, 0.02745f), 0.218f, 0.535f);

            Label win_label3 = new Label(new Unit(0.03f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(LanteTra.Localization.GetFormatetString("pvp.jackpot_win3", score)).
                                   Style("width:0.4sh;center:0.01sh;top:0.55sh;color:#ffffff;z-index:4;").AppendTo(JackpotWindow).SetName("win_label3") as Label;
            win_label3.SDF_Effect_Stroke(new Color(0.3686f, 0.18f, 0.02745f), 0.218f, 0.535f);

            JackpotWindow.SetButton("OK", () =>
            {
                JackpotWindow.Close();
            });
        }
        
        public void showEnterNameWindow() {
            
            // Local to this window. It becomes true on the first avatar tap and gates the accept
            // button, while gender alone already starts as true.
            bool selected_gender = false;

            // Full-screen container for the window, parrot, button and avatars, so removing it in
            // EnterNameCallBack tears down all of them at once.
            EnterName = new Rect().Style("width:100%;height:100%;").AppendTo(rootNode) as Rect;

            TexturedRect EnterNameWindow = new TexturedRect().SetSprite(this.atlas2["window"], SpriteSetMode.textureAndSize, 0, 0).
                                  Style("center:0sh;top:0.176sh;z-index:2;").SetName("EnterNameWindow").AppendTo(EnterName) as TexturedRect;

            TexturedRect character_sprite = new TexturedRect().SetSprite(this.atlas["parrot"], SpriteSetMode.textureAndSize, 0, 0).
                Style("center:-0.185sh;top:0.06sh;z-index:3;").SetName("parrot").AppendTo(EnterName) as TexturedRect;

            Label textLabel_name = new Label(new Unit(0.037f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText("ВВЕДИТЕ ИМЯ").
                                 Style("width:100%;center:0sh;top:0.093sh;color:#74542d;").AppendTo(EnterNameWindow).SetName("textLabel_name") as Label;

            Label textLabel_avatar = new Label(new Unit(0.037f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText("ВЫБОР АВАТАРА").
                                 Style("width:100%;center:0sh;top:0.25sh;color:#74542d;").AppendTo(EnterNameWindow).SetName("textLabel_avatar") as Label;

            // Starts empty; ShowError fills it and fades it.
            errorLabel = new Label(new Unit(0.023f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(string.Empty).
                                 Style("width:100%;center:0sh;top:0.133sh;color:#CA0606;").AppendTo(EnterNameWindow).SetName("errorLabel") as Label;

            TexturedRect enter_name_back = new TexturedRect().SetSprite(atlas["enter_name_back"], SpriteSetMode.textureAndSize, 0, 0).
                                         Style("center:0sh;top:0.162sh;").SetName("enterNameBack").AppendTo(EnterNameWindow) as TexturedRect;
           
            // The field itself is fully transparent, so only the stroked valueLabel text is
            // visible over enter_name_back.
            InputField InputName = new InputField(this.BlocExtCondC, 0.032f, TextAlign.left).Style("width:0.305sh;height:0.05sh;top:0.179sh;center:0sh;z-index:3;").
                                         SetColor(new Color(0f, 0f, 0f, 0f)).AppendTo(EnterNameWindow) as InputField;
            InputName.valueLabel.SDF_Effect_Stroke(Color.HSVToRGB(0, 0f, 0.0f), 0.25f, 0.3f);

            TexturedRect btn = new TexturedRect().SetSprite(atlas["button"], SpriteSetMode.textureAndSize, 0, 0).
                    Style("bottom:0.1sh;center:0sh;z-index:2;").SetName("button").AppendTo(EnterName) as TexturedRect;
            Label ButtonLabel = new Label(new Unit(0.035f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText("ПРИНЯТЬ").
                        Style("width:100%;height:100%;center:0sh;top:0.025sh;color:#fde299;").AppendTo(btn).SetName("ButtonLabel") as Label;
            ButtonLabel.SDF_Effect_Stroke(new Color(0.3686f, 0.18f, 0.02745f), 0.218f, 0.535f);

            // Each avatar is placed in its own 1px container, which the tap handlers scale. Both
            // avatars start at 0.9 scale and 0.7 alpha as the unselected look.
            Rect AvatarContainerMale = new Rect().Style("width:1px;height:1px;top:0.59sh;center:-0.085sh;z-index:3;").SetName("maleAvatarContainer").AppendTo(EnterName) as Rect;
            TexturedRect AvatarBackMale = new TexturedRect().SetSprite(char_atlas["avatar_back"], SpriteSetMode.textureAndSize, 0, 0).
                        Style("width:"+0.19850072f+ "sh;height:" + 0.2470765f + "sh;center:0sh;middle:0sh;").SetOuter(true).SetName("Male Avatar Back").AppendTo(AvatarContainerMale) as TexturedRect;
            TexturedRect AvatarMale = new AvatarRect(new int[] { 1, 1, 1, 0, 3, 0, 0 }, 0.35f, 2).AppendTo(AvatarBackMale) as TexturedRect;
                     
            AvatarContainerMale.scale = new Vector2(0.9f,0.9f);
            AvatarBackMale.SetColor(new Color (1f, 1f, 1f, 0.7f));
            AvatarMale.SetColor(new Color (1f, 1f, 1f, 0.7f));

            Rect AvatarContainerFemale = new Rect().Style("width:1px;height:1px;top:0.59sh;center:0.095sh;z-index:3;").SetName("femaleAvatarContainer").AppendTo(EnterName) as Rect;
            TexturedRect AvatarBackFemale = new TexturedRect().SetSprite(char_atlas["avatar_back"], SpriteSetMode.textureAndSize, 0, 0).
                        Style("width:" + 0.19850072f + "sh;height:" + 0.2470765f + "sh;center:0sh;middle:0sh;").SetOuter(true).SetName("Female Avatar Back").AppendTo(AvatarContainerFemale) as TexturedRect;
            TexturedRect AvatarFemale = new AvatarRect(new int[] { 0, 1, 1, 0, 3, 0, 0 }, 0.35f, 2).AppendTo(AvatarBackFemale) as TexturedRect;

            AvatarContainerFemale.scale = new Vector2(0.9f, 0.9f);
            AvatarBackFemale.SetColor(new Color(1f, 1f, 1f, 0.7f));
            AvatarFemale.SetColor(new Color(1f, 1f, 1f, 0.7f));

            // Defaults to male, but selected_gender is still false, so the accept button refuses
            // until the user taps an avatar.
            gender = true;
            genderSwitch = false;

            AvatarBackMale.OnTap(
                (Element s, LanteTra.UI.Event e)=>
                {
                    if (!genderSwitch)
                    {
                        // Acts when female is current or nothing has been picked yet, so the first
                        // male tap highlights male even though gender already reads true.
                        if (gender == false||selected_gender==false)
                        {
                            selected_gender = true;
                            gender = true;
                            AvatarContainerMale.Animate(0.3f, new KeyFrame[] { new Scale(new Vector2(1f, 1f)) });
                            // Grows the chosen container to full scale and shrinks the other one
                            // back to 0.9. Opacity moves the same way, between 1 and 0.7.
                            AvatarContainerFemale.Animate(0.3f, () => { this.genderSwitch = false; }, new KeyFrame[] { new Scale(new Vector2(0.9f, 0.9f)) });
                            AvatarBackMale.Animate(0.3f, new KeyFrame[] { new Opacity(1f) });
                            AvatarMale.Animate(0.3f, new KeyFrame[] { new Opacity(1f) });
                            AvatarBackFemale.Animate(0.3f, new KeyFrame[] { new Opacity(0.7f) });
                            AvatarFemale.Animate(0.3f, new KeyFrame[] { new Opacity(0.7f) });
                        }
                    }
                }
            );
            AvatarBackFemale.OnTap(
                (Element s, LanteTra.UI.Event e)=>
                {
                    if(!genderSwitch)
                    {
                        // Acts only while male is current. Since gender starts true, the first
                        // female tap always acts.
                        if(gender==true)
                        {
                            selected_gender = true;
                            gender = false;
                            AvatarContainerFemale.Animate(0.3f, new KeyFrame[] { new Scale(new Vector2(1f, 1f)) });
                            AvatarContainerMale.Animate(0.3f, () => { this.genderSwitch = false; }, new KeyFrame[] { new Scale(new Vector2(0.9f, 0.9f)) });
                            AvatarBackFemale.Animate(0.3f, new KeyFrame[] { new Opacity(1f) });
                            AvatarFemale.Animate(0.3f, new KeyFrame[] { new Opacity(1f) });
                            AvatarBackMale.Animate(0.3f, new KeyFrame[] { new Opacity(0.7f) });
                            AvatarMale.Animate(0.3f, new KeyFrame[] { new Opacity(0.7f) });
                        }
                    }
                }
            );

            btn.OnTap((LanteTra.UI.Element s, LanteTra.UI.Event e) => {

                // Copies the displayed text into value before validating it.
                InputName.value = InputName.valueLabel.text;

                Debug.Log("TRY player.SetPlayerName TEXT: " + InputName.value);
                    // An empty name shows the enter-name message and stops here.
                    if (InputName.value == string.Empty) {
                        Debug.Log("SetPlayerName incorrect_format");
                        this.ShowError(LanteTra.Localization.GetString("profile.enter_name"));
                        return;
                }

                // The first character must be a Latin or Cyrillic letter, followed by 1 to 15
                // letters, digits or a few punctuation characters. This gives 2 to 16 characters
                // in all: "a" fails, while "ab" passes.
                if (!Regex.IsMatch(InputName.value, "^[a-zA-ZА-яЁё][a-zA-ZА-яЁё0-9-_\\.]{1,15}$"))
                {
                    Debug.Log("SetPlayerName incorrect_format EDITOR");
                    this.ShowError(LanteTra.Localization.GetString("profile.name_incorrect_format"));
                    return;
                }
                
                // Checked last, so a bad name is reported before a missing gender.
                if (!selected_gender)
                {              
                    Debug.Log("SetPlayerName incorrect_gender");
                    this.ShowError(LanteTra.Localization.GetString("profile.gender_not_selected"));
                    return;
                }

                Debug.Log("player.SetPlayerName");
                // Sends the name and gender (true for male) to the server, and the response goes
                // to EnterNameCallBack.
                LanteTra.Net.Request.Api.Execute("player.SetPlayerName", EnterNameCallBack, new QueryParam("name", InputName.value), new QueryParam("gender", this.gender));

            });
        }
        public void ShowError(string error_mess) {
            // Shows the message at once, then after 2 seconds fades it out over 0.5 seconds and
            // clears the text when the fade ends.
            this.errorLabel.SetText(error_mess).FadeIn();

            new LanteTra.Timer(2f, () => { this.errorLabel.FadeOut(0.5f, () => { this.errorLabel.SetText(string.Empty); }); }, "fadeout_error_text");
        }
        public void EnterNameCallBack(LanteTra.Net.Request.ApiResponse res) {

            // Ignores null responses and responses without an answer key.
            if (res != null && res.json.ContainsKey("answer")) {
                // On success, the name and avatar are applied only if the response has them. Then
                // the name window is replaced by the main menu, and the coming-soon check runs.
                if (res["answer"].ToString() == "succes") {
                    Debug.Log("Имя установлено!");

                    if (res.json.ContainsKey("name")) PlayerState.SetName(res["name"].ToString());
                    if(res.json.ContainsKey("avatar") && res.json.ContainsKey("avatar_items")) PlayerState.SetAvatar(res["avatar"].ToString(), res["avatar_items"].ToString());
                    EnterName.Remove();
                    this.showMainMenu();
                    this.showComingSoonWindow();
                }

                // This answer shows a fixed error message; any other answer leaves the window as
                // it is.
                if (res["answer"].ToString() == "incorrect_format") {
                    this.ShowError("Не корректный формат имени");
                    Debug.Log("Не корректный формат имени!");
                }
            }
        }// END: public void EnterNameCallBack(LanteTra.Net.Request.ApiResponse res)

        public override void Deactivation() {
            // Stops animations on every descendant of rootNode before the base deactivation runs.
            this.rootNode.EachChildren(e => e.StopAnimation(true), true);
            base.Deactivation();
        }

        public override void Update() {
            base.Update();
        } // END: public override void Update()
    }// END: class MainMenuGUI

}// END: namespace
