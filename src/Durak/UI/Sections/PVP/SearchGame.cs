/*
 * Builds and animates a full-screen matchmaking window that sets the player's avatar, name and
 * rating (or score, outside rated games) against an opponent placeholder. When a match arrives, it
 * fills in the opponent and counts down from 5, then asks the main-menu lobby to start a
 * one-on-one game. The constructor only stores state, so ShowSearchGame must run before findGame,
 * SetOpInfo or StartTimer, because those use labels and containers it creates. Almost every
 * element is built fully transparent and revealed by named timers staggered from 0.4 to 1.0
 * second. A cancel press reaches the caller's callback at most once.
 */
using UnityEngine;

using LanteTra.UI;
using LanteTra.UI.Font;
using LanteTra.UI.Animations;
using LanteTra.Tools.Unity;
using Durak.Progress;

using Rect = LanteTra.UI.Rect;
using Color = UnityEngine.Color;

namespace Durak.UI.Sections.PVP
{
	//Окно поиска игры
    public class SearchGame : Rect
    {
		/// <summary>
		/// Holds dashes until SetOpInfo stores the real name, which the label then shows
		/// uppercased.
		/// </summary>
		string op_name;         // имя Соперника
		/// <summary>
		/// Kept as text and shown unchanged; it is "---" until SetOpInfo runs, and ShowSearchGame
		/// reads it for the opponent badge.
		/// </summary>
		string op_rating;       // рейтинг Оппонента
		/// <summary>
		/// Caller's handler, reached only through cancelSearch and therefore run at most once.
		/// </summary>
		System.Action cancelSearchGame;
		Label opNameLabel;
		Label opRatingLabel;
		Label VS_Label;
		WoodButton ButtonCancel;
		Rect OpAvatarContainer;
		TexturedRect OpAvatar;
		/// <summary>
		/// Set by the intro's last step, 1.0 second after ShowSearchGame; findGame waits longer
		/// while this is still false so the intro, which fades cancel in, can finish first.
		/// </summary>
		bool introDone;

		/// <summary>
		/// Chooses the badge sprite and whether the player's rating or playerScore is shown, and is
		/// passed to StartGame1vs1 when the countdown ends.
		/// </summary>
		GameType gameType;
		/// <summary>
		/// Latch set on the first cancel, so further presses do not call the callback again.
		/// </summary>
		bool canseled;

		/// <summary>
		/// Played once for each countdown digit; if the resource is missing or is not an AudioClip,
		/// the `as` cast leaves it null.
		/// </summary>
		AudioClip Sound_timerTik;


		/// <summary>
		/// Builds no UI here; the placeholders and callback stored now are read later by
		/// ShowSearchGame and cancelSearch.
		/// </summary>
		public SearchGame(System.Action cancel_search_game, GameType game_type)
		{
			introDone = false;

			gameType = game_type;

			canseled = false;

			Sound_timerTik = Resources.Load("sound/timer_tik") as AudioClip;
			
			op_name = "--------";
			op_rating = "---";

			cancelSearchGame = cancel_search_game;
		}

		public void ShowSearchGame()
		{
			Atlas atlasMenu 		= Atlas.Get("mainmenu");
			Atlas atlasMenu2 		= Atlas.Get("mainmenu_2");
			Atlas atlasGame 		= Atlas.Get("game");

			LanteTra.UI.Font.Font fontDigital 	= LanteTra.UI.Font.Font.Get("BlocExtCondC");

			// The window fills the screen, is appended to the UI root with z-index 50, and every
			// element below is a child of it.
			SetName("Window_SearchGame").Style("width:100%;height:100%;center:0sh;top:0.015sh;z-index:50;").AppendToRoot();


			// Both branches take the opponent text from op_rating; only the player's value
			// differs, and any game type other than rating falls into the else branch and shows
			// playerScore.
			string playerRatingText = "";
			string opponentRatingText = "";

			AtlasSprite backSprite;
			if (gameType == GameType.rating)
			{
				backSprite 	= atlasGame["rating_back"];

				playerRatingText = PlayerState.rating.ToString();
				opponentRatingText = op_rating;
			}
			else
			{
				backSprite 	= atlasMenu["stake_back"];

				playerRatingText = PlayerState.playerScore.ToString();
				opponentRatingText = op_rating;
			}


			//backContainer
			Rect backContainer = new Rect()
				.Style("width:1px;height:1px;top:0.54sh;center:0.003sh;z-index:1;")
				.SetName("back_container")
				.AppendTo(this)
				as Rect;

				//search game window background
				TexturedRect background = new TexturedRect()
					.SetSprite(atlasMenu2["sg_back"], SpriteSetMode.textureAndSize)
					.Style("middle:0sh;center:0sh;")
					.SetOuter()
					.SetName("WindowBack")
					.AppendTo(backContainer)
					as TexturedRect;

            //lineContainer
			Rect lineContainer = new Rect()
				.Style("width:1px;height:1px;top:0.531sh;center:0sh;z-index:2;")
				.SetName("line_container")
				.AppendTo(this)
				as Rect;
					//search game window top line
					TexturedRect sg_top_line = new TexturedRect()
						.SetSprite(atlasMenu["sg_top_line"], SpriteSetMode.textureAndSize)
						.Style("middle:-0.13sh;center:0sh;")
						.SetOuter()
						.SetName("top_line")
						.AppendTo(lineContainer)
						as TexturedRect;
					// Alpha 0 hides the top line until the 0.4 s timer slides it from middle -0.13
					// sh to -0.104 sh while raising its opacity to 1.
					sg_top_line.color = new Color(1.0f,1.0f,1.0f,0.0f);

					//search game window bot line
					TexturedRect sg_bot_line = new TexturedRect()
						.SetSprite(atlasMenu["sg_bot_line"], SpriteSetMode.textureAndSize)
						.Style("middle:0.13sh;center:0sh;")
						.SetOuter()
						.SetName("bot_line")
						.AppendTo(lineContainer)
						as TexturedRect;
					// Mirrors the top line: it starts at 0.13 sh and moves in to 0.104 sh when the
					// 0.4 s timer fires.
					sg_bot_line.color = new Color(1.0f,1.0f,1.0f,0.0f);

			//handwheel Container
			Rect handwheelContainer = new Rect()
				.Style("width:1px;height:1px;top:0.531sh;center:0sh;z-index:5;")
				.SetName("handwheel_container")
				.AppendTo(this)
				as Rect;

				//search game handwheel
				TexturedRect sg_handwheel = new TexturedRect()
					.SetSprite(atlasMenu["sg_handwheel"], SpriteSetMode.textureAndSize)
					.Style("middle:0sh;center:0sh;")
					.SetOuter()
					.SetName("handwheel")
					.AppendTo(handwheelContainer)
					as TexturedRect;
				// Stays hidden until the 0.4 s timer rotates its container from 0 to 90 degrees
				// over 0.7 s while fading it in.
				sg_handwheel.color = new Color(1.0f,1.0f,1.0f,0.0f);

			//sitcks Container
			Rect sticksContainer = new Rect()
				.Style("width:1px;height:1px;top:0.531sh;center:0sh;z-index:3;")
				.SetName("sticks_container")
				.AppendTo(this)
				as Rect;

				//search game sticks
				TexturedRect sg_sticks = new TexturedRect()
					.SetSprite(atlasMenu["sg_sticks"], SpriteSetMode.textureAndSize)
					.Style("middle:0sh;center:0sh;")
					.SetOuter()
					.SetName("sticks")
					.AppendTo(sticksContainer)
					as TexturedRect;
				// Revealed at 0.4 s, when its container turns from -90 to 0 degrees in 0.4 s.
				sg_sticks.color = new Color(1.0f,1.0f,1.0f,0.0f);

			//VS_container

			Rect VS_container = new Rect()
				.Style("width:1px;height:1px;top:0.5sh;center:0sh;z-index:7;")
				.SetName("VS_container")
				.AppendTo(this) as Rect;

				//search game VS text
				VS_Label = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
					.SetText("VS")
					.Style("center:0sh;middle:0sh;color:#fff;")
					.SetOuter()
					.AppendTo(VS_container)
					.SetName("VS") as Label;
				// The gradient fill and black stroke stay on this label, which StartTimer later
				// reuses to show the countdown digits 5 to 1.
				VS_Label.SetColorFilling(new Color(0.20f, 0.50f, 0.69f), new Color(0.06f, 0.30f, 0.46f), FontColorFilling.verticalGradient);
                VS_Label.SDF_Effect_Stroke(new Color(0.0f, 0.0f, 0.0f), 0.5f, 0.3f);
				// Invisible until 0.6 s, when its container shrinks from 2.5x to 1x scale and the
				// label fades in over 0.4 s.
				VS_Label.color = new Color(1.0f,1.0f,1.0f,0.0f);

			//Player Avatar

			Rect plAvatarContainer = new Rect()
				.Style("width:0.24sh;height:0.24sh;top:0.382sh;center:-0.3sh;z-index:10;")
				.SetName("pl_avatar_container")
				.AppendTo(this) as Rect;

				//player avatar backGround
				TexturedRect p_AvatarBack = new TexturedRect()
					.SetSprite(atlasGame["large_avatar_back"], SpriteSetMode.textureAndSize)
					.Style("top:0.037sh;center:0sh;")
					.SetName("avatarBack")
					.AppendTo(plAvatarContainer)
					as TexturedRect;
				// All parts of the player column start transparent; at 0.7 s the container slides
				// from center -0.3 sh to -0.143 sh and its children fade in together.
				p_AvatarBack.color = new Color(1.0f,1.0f,1.0f,0.0f);

				//player avatar
				TexturedRect p_Avatar = new AvatarPlayer (0.26f)
					.AppendTo(plAvatarContainer)
					.Style("middle:-0.015sh;z-index:2;")
					as TexturedRect;
				p_Avatar.color = new Color(1.0f,1.0f,1.0f,0.0f);

				//player name backGround
				TexturedRect p_Name_Back = new TexturedRect()
					.SetSprite(atlasGame["large_name_back"], SpriteSetMode.textureAndSize)
					.Style("top:0.15sh;center:0sh;z-index:5;")
					.SetName("nameBack")
					.AppendTo(plAvatarContainer)
					as TexturedRect;
				p_Name_Back.color = new Color(1.0f,1.0f,1.0f,0.0f);


				//player name
				Label p_Name = new Label(fontDigital, new Unit(0.023f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
					.SetText(PlayerState.name)
					.Style("width:100%;center:0sh;top:0.013sh;")
					.SetName("LABEL: player name")
					.AppendTo(p_Name_Back) as Label;
				// The name label is a child of the name back, so it is also reached by the
				// column's recursive fade-in.
				p_Name.color = new Color(1.0f,1.0f,1.0f,0.0f);

			//Player rating
			Rect plRatingContainer = new Rect()
				.Style("width:0.2sh;height:0.1sh;top:0.58sh;center:-0.3sh;z-index:10;")
				.SetName("pl_rating_container")
				.AppendTo(this) as Rect;

				//player rating backGround
				TexturedRect p_Rating_Back = new TexturedRect()
					.SetSprite(backSprite, SpriteSetMode.textureAndSize)
					.Style("top:0sh;center:0sh;")
					.SetName("ratingBack")
					.AppendTo(plRatingContainer)
					as TexturedRect;
				// Uses the sprite chosen by game type; at 0.8 s this column slides from -0.3 sh to
				// -0.143 sh.
				p_Rating_Back.color = new Color(1.0f,1.0f,1.0f,0.0f);

				// player rating
				Label p_Rating = new Label(fontDigital, new Unit(0.035f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
					.SetText(playerRatingText)
					.Style("right:0.054sh;top:0.017sh;")
					.AppendTo(p_Rating_Back)
					.SetName("ratingLabel") as Label;
                p_Rating.SDF_Effect_Stroke(new Color(0.0f, 0.0f, 0f), 0.19f, 0.2f);
				p_Rating.color = new Color(1.0f,1.0f,1.0f,0.0f);

			//Opponent Avatar

			OpAvatarContainer = new Rect()
				.Style("width:0.24sh;height:0.24sh;top:0.382sh;center:0.3sh;z-index:10;")
				.SetName("op_avatar_container")
				.AppendTo(this) as Rect;

				//opponnent avatar backGround
				TexturedRect op_AvatarBack = new TexturedRect()
					.SetSprite(atlasGame["large_avatar_back"], SpriteSetMode.textureAndSize)
					.Style("top:0.037sh;center:0sh;")
					.SetName("avatarBack")
					.AppendTo(OpAvatarContainer)
					as TexturedRect;
				// The opponent column mirrors the player's on the right, sliding from 0.3 sh to
				// 0.143 sh at 0.9 s.
				op_AvatarBack.color = new Color(1.0f,1.0f,1.0f,0.0f);

				//opponent avatar
				OpAvatar = new TexturedRect()
					.SetSprite(atlasMenu["sg_opponent"], SpriteSetMode.textureAndSize)
					.Style("top:0.03sh;center:0sh;z-index:2;")
					.SetName("avatar")
					.AppendTo(OpAvatarContainer)
					as TexturedRect;
				// A generic opponent image; SetOpInfo removes it and stores the new AvatarRect in
				// the same field, so OpAvatar always names the image currently shown.
				OpAvatar.color = new Color(1.0f,1.0f,1.0f,0.0f);

				//opponent name backGround
				TexturedRect op_Name_Back = new TexturedRect()
					.SetSprite(atlasGame["large_name_back"], SpriteSetMode.textureAndSize)
					.Style("top:0.15sh;center:0sh;z-index:5;")
					.SetName("nameBack")
					.AppendTo(OpAvatarContainer)
					as TexturedRect;
				op_Name_Back.color = new Color(1.0f,1.0f,1.0f,0.0f);

				//opponent name
				opNameLabel = new Label(fontDigital, new Unit(0.023f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
					.SetText(op_name)
					.Style("width:100%;center:0sh;top:0.013sh;")
					.SetName("LABEL: opponent name")
					.AppendTo(op_Name_Back) as Label;
				// Starts with the dash placeholder; SetOpInfo later replaces the text in place.
				opNameLabel.color = new Color(1.0f,1.0f,1.0f,0.0f);

			//Opponent rating
			Rect op_rating_container = new Rect()
				.Style("width:0.2sh;height:0.1sh;top:0.58sh;center:0.3sh;z-index:10;")
				.SetName("op_rating_container")
				.AppendTo(this) as Rect;

				//opponnent rating backGround
				TexturedRect op_Rating_Back = new TexturedRect()
					.SetSprite(backSprite, SpriteSetMode.textureAndSize)
					.Style("top:0sh;center:0sh;")
					.SetName("ratingBack")
					.AppendTo(op_rating_container)
					as TexturedRect;
				// This is the last column to appear: it is revealed at 1.0 s, the same moment the
				// cancel button becomes active.
				op_Rating_Back.color = new Color(1.0f,1.0f,1.0f,0.0f);

				//opponent rating
				opRatingLabel = new Label(fontDigital, new Unit(0.035f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
					.SetText(opponentRatingText)
					.Style("right:0.054sh;top:0.017sh;")
					.AppendTo(op_Rating_Back)
					.SetName("ratingLabel") as Label;
                opRatingLabel.SDF_Effect_Stroke(new Color(0.0f, 0.0f, 0f), 0.19f, 0.2f);
				opRatingLabel.color = new Color(1.0f,1.0f,1.0f,0.0f);

			// Built deactivated so it cannot be pressed during the intro; it fades in at 0.6 s but
			// only accepts presses after sg_delay_6 at 1.0 s. cancelSearch is its handler, which
			// Remove detaches.
			ButtonCancel = (new BigWoodButton("pvp.finding.cancel", cancelSearch, AnchorButton.ButtonState.deactive))
					.Style("center:0px;top:0.794sh;")
					.AppendTo(this) as WoodButton;

			//mast container
			Rect mastContainer = new Rect()
				.Style("width:1px;height:1px;top:0.21sh;center:0sh;")
				.SetName("mast_container")
				.AppendTo(this) as Rect;

				//search game mast
				TexturedRect sg_mast = new TexturedRect()
					.SetSprite(atlasMenu["sg_mast"], SpriteSetMode.textureAndSize)
					.Style("middle:0sh;center:0sh;")
					.SetOuter()
					.SetName("mast")
					.AppendTo(mastContainer)
					as TexturedRect;
				// The mast and its child label are revealed from time 0 by
				// FadeInChildrenRecursively on the mast container.
				sg_mast.color = new Color(1.0f,1.0f,1.0f,0.0f);

					//search game search text
					Label searchLabel = new Label(new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
						.SetLocalization("pvp.finding")
						.Style("width:0.3sh;height:0.1sh;center:0sh;top:0.179sh;color:#fff;")
						.AppendTo(sg_mast)
						.SetName("searchOpponent_label") as Label;
					searchLabel.color = new Color(1.0f,1.0f,1.0f,0.0f);

				//search game mars
				TexturedRect sg_mars = new TexturedRect()
					.SetSprite(atlasMenu["sg_mars"], SpriteSetMode.textureAndSize)
					.Style("center:0sh;top:-0.023sh;z-index:11;")
					.SetOuter()
					.SetName("mars")
					.AppendTo(mastContainer)
					as TexturedRect;
				// Sits at z-index 11 inside the mast container and fades in with the mast.
				sg_mars.color = new Color(1.0f,1.0f,1.0f,0.0f);

			//sailor animation
			SpriteClip animationClip = new SpriteClip (0, 30, 2.0f, Resources.Load<Texture>("texture/search-animation"), new Vector2 (85.0f, 92.0f), new Unit(0.0637f, SUnit.screenHeight), new Unit(0.069f, SUnit.screenHeight));
			SpriteAnimator animator;

			Element sailor = new TexturedRect ()
				.PrepareAnimator (out animator)
				.Style ("center:0.0025sh;top:0.124sh;z-index:10;")
				.SetOuter()
				.SetName ("sailor_animation")
				.AppendTo(this)
				.SetOuter();

			// The animator only exists after PrepareAnimator fills the out parameter, so it has to
			// be configured after the build chain; it plays in a loop from creation while the
			// sailor is still transparent.
			animator.SetAffect(ApriteAnimatorAffect.size).clip = animationClip;
			animator.SetLoopMode(SpriteAnimatorLoopMode.repeat);
			animator.Play ();

			sailor.color = new Color(1.0f,1.0f,1.0f,0.0f);


			// ветвление анимаций


            AnimationCurve easeOutBack = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0.7543478:0.07478303:0.07478303;1:1:-0.5766653:-0.5766653");

            // At time 0, the background and mast scale in over 0.6 s while fading, and the sailor
            // fades in over 1.0 s.
            backContainer.Animate (0.6f, new KeyFrame[] {
                        new ScaleCustom(easeOutBack)
                    }
                );
                    background.FadeIn(0.6f);

            mastContainer.Animate (0.6f, new KeyFrame[] {
                        new ScaleCustom(easeOutBack)
                    }
                );
                    mastContainer.FadeInChildrenRecursively(0.6f);


            sailor.FadeIn(1.0f);

			// Each timer's delay counts from this call: the frame pieces at 0.4 s, the VS label
			// and cancel button at 0.6 s, then one column every 0.1 s from 0.7 s to 1.0 s.
			new LanteTra.Timer (0.4f, delegate() {
				handwheelContainer.Animate (0.7f, new KeyFrame[] {
					new Rotate(0f, 90.0f)
				});
                sg_handwheel.FadeIn(0.7f);

				sg_top_line.Animate (0.7f, new KeyFrame[] {
					new Middle(-0.104f),
					new Opacity(1.0f)
				});
				sg_bot_line.Animate (0.7f, new KeyFrame[] {
					new Middle(0.104f),
					new Opacity(1.0f)
				});

                sticksContainer.Animate (0.4f, new KeyFrame[] {
					new Rotate(-90f, 0f)
				});
                sg_sticks.FadeIn(0.4f);
			}, "sg_delay_1", false);

			new LanteTra.Timer (0.6f, delegate() {
				VS_container.Animate (0.6f, new KeyFrame[] {
					new Scale(new Vector2(2.5f,2.5f),new Vector2(1f,1f))
				});
                VS_Label.FadeIn(0.4f);

                // This fade only shows the button; it stays deactivated until the 1.0 s step.
                ButtonCancel.FadeInRecursively(0.4f);

			}, "sg_delay_2", false);

			new LanteTra.Timer (0.7f, delegate() {
				plAvatarContainer.Animate (0.4f, new KeyFrame[] {
					new Center (-0.143f)
				});
                plAvatarContainer.FadeInChildrenRecursively(0.4f);
			}, "sg_delay_3", false);

			new LanteTra.Timer (0.8f, delegate() {
				plRatingContainer.Animate (0.4f, new KeyFrame[] {
					new Center (-0.143f)
				});
                plRatingContainer.FadeInChildrenRecursively(0.4f);
			}, "sg_delay_4", false);

			new LanteTra.Timer (0.9f, delegate() {
				OpAvatarContainer.Animate (0.4f, new KeyFrame[] {
					new Center (0.143f)
				});
                OpAvatarContainer.FadeInChildrenRecursively(0.4f);
			}, "sg_delay_5", false);

			new LanteTra.Timer (1.0f, delegate() {
				op_rating_container.Animate (0.4f, new KeyFrame[] {
					new Center (0.143f)
				});
                op_rating_container.FadeInChildrenRecursively(0.4f);
				ButtonCancel.State = AnchorButton.ButtonState.active;
				// The intro is over: a match found from now on hides cancel after 0.1 second.
				introDone = true;
			}, "sg_delay_6", false);
		}

		/// <summary>
		/// Only the first press goes through to cancelSearchGame; later presses find the latch set
		/// and do nothing.
		/// </summary>
		void cancelSearch()
		{
			if (!canseled)
			{
				canseled = true;
				cancelSearchGame ();
			}
		}

		public override void Remove ()
		{
			// Detaching the handler before base removal stops the button from calling cancelSearch
			// once the window is gone.
			this.ButtonCancel.callBack -= cancelSearch;
			base.Remove ();
		}

		/// <summary>
		/// Needs ShowSearchGame to have run, because it writes to the labels and replaces OpAvatar.
		/// The avatar id goes through PlayerState.getAvatarArray, and the new AvatarRect is
		/// appended to the opponent container in place of the removed image.
		/// </summary>
		public void SetOpInfo (string name, string rating, ulong avatar)
		{
			Atlas atlasGame = Atlas.Get ("game");

			op_name = name;
			op_rating = rating;

			// The name is uppercased and the rating shown as given; for example, "bob" and "1200"
			// display as "BOB" and "1200".
			opNameLabel.SetText (op_name.ToUpper());
			opRatingLabel.SetText (op_rating);

			OpAvatar.Remove ();

			OpAvatar = new AvatarRect (PlayerState.getAvatarArray(avatar), 0.26f, 2)
					.Style("middle:-0.015sh;z-index:2;")
					.AppendTo(OpAvatarContainer)
					as TexturedRect;
		}

		/// <summary>
		/// Shows 5 with a tick now, then 4, 3, 2 and 1 with a tick at 1, 2, 3 and 4 seconds, which
		/// makes five ticks; at 5 s it starts the game with the stored gameType.
		/// </summary>
		public void StartTimer()
		{
			VS_Label.SetText ("5");
			LanteTra.UI.SoundManager.PlayIntarface(Sound_timerTik);
			new LanteTra.Timer (1.0f, delegate() {
				VS_Label.SetText ("4");
				LanteTra.UI.SoundManager.PlayIntarface(Sound_timerTik);
			}, "findGame_Timer_4", false);

			new LanteTra.Timer (2.0f, delegate() {
				VS_Label.SetText ("3");
				LanteTra.UI.SoundManager.PlayIntarface(Sound_timerTik);
			}, "findGame_Timer_3", false);

			new LanteTra.Timer (3.0f, delegate() {
				VS_Label.SetText ("2");
				LanteTra.UI.SoundManager.PlayIntarface(Sound_timerTik);
			}, "findGame_Timer_2", false);

			new LanteTra.Timer (4.0f, delegate() {
				VS_Label.SetText ("1");
				LanteTra.UI.SoundManager.PlayIntarface(Sound_timerTik);
			}, "findGame_Timer_1", false);

			new LanteTra.Timer (5.0f, delegate() {
				// No tick plays here; the lobby on the current main menu receives the same game
				// type that picked the badges.
				Environments.MainMenu.current.lobby.StartGame1vs1 (gameType);
			}, "findGame_Timer_GO", false);
		}

		/// <summary>
		/// Called when an opponent is found; waits 1.0 second if the intro has not finished yet,
		/// otherwise 0.1 second, then hides cancel, fills in the opponent and starts the countdown.
		/// </summary>
		public void findGame(string name, string rating, ulong avatar)
		{
			// For example, a match found 0.3 s after ShowSearchGame waits 1.0 s and acts at 1.3 s,
			// after the intro ended at 1.0 s; a match found at 2.0 s acts at 2.1 s.
			float delay = 0.1f;
			if (!introDone)
				delay = 1.0f;

			new LanteTra.Timer (delay, delegate() {
				// Hides cancel over 0.4 s at the same moment the countdown starts, so the search
				// cannot be cancelled during it.
				ButtonCancel.FadeOutRecursively(0.4f);
				SetOpInfo(name, rating, avatar);
				StartTimer();
			}, "findGame_delay", false);
		}
	}
}
