/*
 * Builds a header bar that shows the player's name on a stretched back, a badge with the rating or
 * score, and a settings or info button chosen by StateType. The constructor calls Init, which
 * sizes the bar and then creates the name, button and badge in that order. The name and badge
 * subscribe to PlayerState events, so they refresh when the name or state changes. SetValue writes
 * the badge text directly.
 */
using UnityEngine;

using LanteTra.UI;
using LanteTra.UI.Font;
using LanteTra.UI.Animations;
using LanteTra.Tools.Unity;

using Rect = LanteTra.UI.Rect;
using Color = UnityEngine.Color;

namespace Durak.UI.Sections.PVP
{	
	// Титр

	public class StateHolder : Rect
	{

		StateType stateType;
		System.Action action;
		LanteTra.UI.Font.Font digitalFont;
		Atlas atlas;
		WoodButton actionButton;
		Label playerName;
		TexturedRect stateHolder;
		Label stateLabel;

		public StateHolder (StateType stateType, System.Action action)
		{
			this.stateType = stateType;
			this.action = action;

			Init ();
		}

		void Init(){

			digitalFont = LanteTra.UI.Font.Font.Get ("BlocExtCondC");
			atlas = Atlas.Get("mainmenu");

			Style ("width:100%;height:0.0802sh;color:#fff5;top:0.1sh;z-index:20;");

			// Normal screens get 0.03 sh of correction on two sides, other screen types 0.01 sh.
			this.pixelSizeCorrect = LanteTra.UI.GUI.active.screenType == ScreenType.normal ? new StyleRect (0.03f, 0f, 0.03f, 0f, SUnit.screenHeight) : new StyleRect (0.01f, 0f, 0.01f, 0f, SUnit.screenHeight);

			CreateNameLabel ();
			CreateActionButton ();
			CreateStateHolder ();
		}

		void CreateActionButton () {
			// A state type other than rating or stakes creates no button and leaves actionButton
			// null.
			switch (stateType) {
			case StateType.rating:
				// The null check runs at press time, so a null action is allowed and the press
				// then does nothing.
				actionButton = new SettingWoodButton (delegate() {
					if (action != null)
						action();
				}).Style("right:0.036sh;top:0.041sh;z-index:10;").AppendTo(this) as WoodButton;
				break;
			case StateType.stakes:
				actionButton = new InfoWoodButton (delegate() {
					if (action != null)
						action();
				}).Style("right:0.036sh;top:0.041sh;z-index:10;").AppendTo(this) as WoodButton;
				break;
			}
		}

		void CreateNameLabel () {

			// Normal screens use a 0.038 sh font and other screen types 0.034 sh.
			Unit fonsSize = LanteTra.UI.GUI.active.screenType == ScreenType.normal ? new Unit(0.038f, SUnit.screenHeight) : new Unit(0.034f, SUnit.screenHeight);

            Element back = new StretchHorizontal( new ScreenHeight(0.0434f) ).SetSprite(atlas["pvp_name_back"], new Unit (58.0f))
								.Style("width:100%;top:0.006sh;pixel-correction:0,0.2,0,0#sh;")
								.AppendTo(this);

			playerName = new Label(fonsSize, TextAlign.left, TextVAlign.top)
                    .SetText(Durak.Progress.PlayerState.name)
                    .Style("left:0.027sh;top:0.009sh;width:100%;color:#fcfcfc;")
					.AppendTo(back)
                    .SetName("windowTitle")
                    as Label;
            playerName.SDF_Effect_Stroke(new Color(0.0f, 0.0f, 0.0f), 0.2f, 0.3f);

            // Keeps the label in step with later renames by reading PlayerState.name each time the
            // event fires.
            Durak.Progress.PlayerState.onNameChanged += delegate() { 
                playerName.SetText(Durak.Progress.PlayerState.name); 
            };
		}

		void CreateStateHolder ()
		{
			// Unlike the button switch, anything other than rating gets the stake_back sprite
			// here.
			AtlasSprite backSprite = stateType == StateType.rating ? atlas ["rating_back"] : atlas ["stake_back"];

			stateHolder = new TexturedRect().SetSprite (backSprite, SpriteSetMode.textureAndSize).Style ("right:0.084sh;top:0.0sh;z-index:20;").AppendTo (this) as TexturedRect;
			stateLabel = new Label(digitalFont, new ScreenHeight(0.035f), TextAlign.center, TextVAlign.top)
                .Style("right:0.054sh;top:0.017sh;")
                .AppendTo(stateHolder)
                .SetName("ratingLabel")
                as Label;
            stateLabel.SDF_Effect_Stroke(new Color(0.0f, 0.0f, 0.0f), 0.19f, 0.2f);

            // The text is set once now and re-read from PlayerState on every onStateChanged,
            // showing the rating for rating and playerScore for stakes.
            switch (stateType)
            {
                case StateType.rating:
                    stateLabel.SetText(Durak.Progress.PlayerState.rating.ToString());
                    Durak.Progress.PlayerState.onStateChanged += delegate()
                    {
                        stateLabel.SetText(Durak.Progress.PlayerState.rating.ToString());
                    };
                    break;
                case StateType.stakes:
                    stateLabel.SetText(Durak.Progress.PlayerState.playerScore.ToString());
                    Durak.Progress.PlayerState.onStateChanged += delegate()
                    {
                        stateLabel.SetText(Durak.Progress.PlayerState.playerScore.ToString());
                    };
                    break;

            }
		}

		/// <summary>
		/// A value set here stays only until the next onStateChanged, which overwrites it with the
		/// PlayerState value.
		/// </summary>
		internal void SetValue(int value) {
			stateLabel.SetText (value.ToString ());
		}
	}
}
