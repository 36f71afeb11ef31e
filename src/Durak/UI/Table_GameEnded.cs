/*
 * Builds the full-screen end-of-game window over a card table, in one of two layouts picked by
 * which constructor is called. The reward layout shows the player's avatar, name, rating or score,
 * any gold and crystal prizes, an animated rating change and a leave button. It can also offer a
 * rewarded video, whose completion runs VideoViewComplited to ask the server for a bonus. The
 * results layout lists each seat's prize and rating change in rows, with an exit button. Both
 * constructors attach the window to the UI root; Update then spins the backlight container, which
 * only the reward layout creates.
 */
using LanteTra;
using LanteTra.Net.Request;
using LanteTra.UI;
using LanteTra.UI.Animations;
using LanteTra.UI.Font;
using Durak.Advertisement;
using Durak.Progress;
using System;
using UnityEngine;
using Durak;
using Durak.Table;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font.Font;
using Event = LanteTra.UI.Event;
using Application = LanteTra.Application;
using Color = UnityEngine.Color;

namespace Durak.UI
{
	/// <summary>
	/// Full-screen end-of-game window; the instance itself is the dimmed backdrop that every other
	/// element hangs from.
	/// </summary>
	public class Table_GameEnded : TexturedRect
	{
		/// <summary>
		/// Table the buttons leave through; the reward constructor accepts null here, and its
		/// button then closes the window instead.
		/// </summary>
		Table.Table table;
		/// <summary>
		/// A 1px pivot that holds the backlight sprite so that rotating it in Update spins the
		/// sprite about its centre; it stays null in the results constructor, so nothing rotates
		/// there.
		/// </summary>
		Rect backlight_1;
		/// <summary>
		/// Accumulated rotation applied to backlight_1; it only grows, by Time.deltaTime * 20 per
		/// frame.
		/// </summary>
		float Angle;

		/// <summary>
		/// Reward layout; rew_gold and rew_cry of zero or less hide that prize, and add_rating is
		/// the change added to the shown value after the window settles.
		/// </summary>
		public Table_GameEnded(Table.Table tab, GameEndingStatus status, int rew_gold, int rew_cry, int add_rating)
		{
			var gameAtlas = Atlas.Get("game");
			var mmAtlas = Atlas.Get("mainmenu");

			var font = Font.Get("BlocExtCondC");
			table = tab;

			AtlasSprite ratingBackSprite;
			int temp_raiting = 0;

			// A null table counts as rating mode, so it shows rating_back and PlayerState.rating;
			// any other game type shows stake_back and PlayerState.playerScore.
			if (table != null && table.type != GameType.rating)
			{
				ratingBackSprite = mmAtlas["stake_back"];
				temp_raiting = PlayerState.playerScore;
			}
			else
			{
				ratingBackSprite = mmAtlas["rating_back"];
				temp_raiting = PlayerState.rating;
			}

			SetName("Window_GameEnded").
				SetColor(new Color(0, 0, 0, 0.7f)).
				Style("width:100%;height:100%;center:0sh;top:0sh;z-index:50;").
				AppendToRoot();

			// The window starts 0.015sh below its resting place and is slid to top 0 by the
			// animation near the end of this constructor.
			var window = new Rect().Style("width:100%;height:100%;center:0sh;top:0.015sh;").AppendTo(this) as Rect;

			//PLV
			var topBar = new TopBar().AppendTo(window) as TopBar;

			backlight_1 = new Rect().Style("width:1px;height:1px;top:0.405sh;center:0sh;").SetName("backlight_1").AppendTo(window) as Rect;
			TexturedRect backlight;
			// A draw shares the win backlight but, further down, the lose parrot and lose sound.
			if (status == GameEndingStatus.win || status == GameEndingStatus.draw)
			{
				backlight = new TexturedRect().SetSprite(gameAtlas["win_backlight"], SpriteSetMode.textureAndSize).SetOuter(true).Style("width:0.8sh;height:0.8sh;middle:0sh;center:0sh;").SetName("backlight 1").AppendTo(backlight_1) as TexturedRect;
			}
			else
			{
				backlight = new TexturedRect().SetSprite(gameAtlas["lose_backlight"], SpriteSetMode.textureAndSize).SetOuter(true).Style("width:0.8sh;height:0.8sh;middle:0sh;center:0sh;").SetName("backlight 1").AppendTo(backlight_1) as TexturedRect;
			}

			//window image
			var windowTRect = new TexturedRect().SetSprite(gameAtlas["window_after_game_statistic"], SpriteSetMode.textureAndSize).Style("top:0.18sh;center:0sh;z-index:5;width:0.5119sh;height:0.4250sh;").SetName("WindowBack").AppendTo(window) as TexturedRect;
			//header text image
			switch (status)
			{
				// The header sprite key is built from Localization.prefix, so each language needs
				// its own win_label_, lose_label_ and draw_label_ sprite in the game atlas.
				case GameEndingStatus.win:
					var winLabel = new TexturedRect().SetSprite(gameAtlas["win_label_" + Localization.prefix], SpriteSetMode.textureAndSize).Style("top:0.217sh;center:0sh;z-index:7;width:0.2781sh;height:0.0749sh;").SetName("label").AppendTo(window) as TexturedRect;
					var winParrot = new TexturedRect().SetSprite(gameAtlas["parrot_win"], SpriteSetMode.textureAndSize).Style("top:0.19sh;center:-0.2sh;z-index:6;").SetName("parrot").AppendTo(window) as TexturedRect;
					SoundManager.PlayIntarface(Resources.Load("sound/win") as AudioClip, 1, false,0,1);
					break;
				case GameEndingStatus.lose:
					var loseLabel = new TexturedRect().SetSprite(gameAtlas["lose_label_" + Localization.prefix], SpriteSetMode.textureAndSize).Style("top:0.217sh;center:0sh;z-index:7;width:0.3718sh;height:0.0764sh;").SetName("label").AppendTo(window) as TexturedRect;
					var loseParrot = new TexturedRect().SetSprite(gameAtlas["parrot_lose"], SpriteSetMode.textureAndSize).Style("top:0.19sh;center:-0.2sh;z-index:6;").SetName("parrot").AppendTo(window) as TexturedRect;
					SoundManager.PlayIntarface(Resources.Load("sound/lose") as AudioClip, 1, false,0,1);
					break;
				case GameEndingStatus.draw:
					var drawLabel = new TexturedRect().SetSprite(gameAtlas["draw_label_" + Localization.prefix], SpriteSetMode.textureAndSize).Style("top:0.217sh;center:0sh;z-index:7;").SetName("label").AppendTo(window) as TexturedRect;
					var drawParrot = new TexturedRect().SetSprite(gameAtlas["parrot_lose"], SpriteSetMode.textureAndSize).Style("top:0.19sh;center:-0.2sh;z-index:6;").SetName("parrot").AppendTo(window) as TexturedRect;
					SoundManager.PlayIntarface(Resources.Load("sound/lose") as AudioClip, 1, false,0,1);
					break;
			}

			//lower image
			var avatarBack = new TexturedRect().SetSprite(gameAtlas["large_avatar_back"], SpriteSetMode.textureAndSize).Style("top:0.117sh;center:0sh;").SetName("avatarBack").AppendTo(windowTRect) as TexturedRect;
			// The avatar, name strip and rating strip are children of windowTRect, so their tops
			// are measured from the statistics panel rather than from the screen.
			var avatar = new AvatarPlayer(0.24f).Style("top:0.064sh;center:0sh;z-index:2;").AppendTo(windowTRect) as TexturedRect;
			var nameBack = new TexturedRect().SetSprite(gameAtlas["large_name_back"], SpriteSetMode.textureAndSize).Style("top:0.23sh;center:0sh;z-index:5;").SetName("nameBack").AppendTo(windowTRect) as TexturedRect;
			var nameLabel = new Label(font, new Unit(0.023f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetText(PlayerState.name.ToUpper(), false)
				.Style("width:100%;center:0sh;top:0.013sh;")
				.SetName("LABEL: player name")
				.AppendTo(nameBack) as Label;

			var ratingBack = new TexturedRect().SetSprite(ratingBackSprite , SpriteSetMode.textureAndSize).Style("top:0.277sh;center:0sh;").SetName("ratingBack").AppendTo(windowTRect) as TexturedRect;
			var ratingLabel = new Label(font, new Unit(0.035f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetText(temp_raiting.ToString(), false)
				.Style("right:0.054sh;top:0.017sh;")
				.AppendTo(ratingBack)
				.SetName("ratingLabel") as Label;

 			// The black stroke keeps the rating digits readable over the strip sprite.
 			ratingLabel.SDF_Effect_Stroke(new Color(0,0,0), 0.19f, 0.2f);

			// reward
			TexturedRect goldBack, goldIcon, crystalBack, crystalIcon;
			Label goldCount, crystalCount;

			// Two positive prizes sit side by side at centre -0.07sh and 0.07sh; a single positive
			// prize is centred at 0sh; with neither, no reward block is built.
			if (rew_gold > 0 && rew_cry > 0)
			{
				goldBack = new TexturedRect().SetSprite(gameAtlas["reward_back"], SpriteSetMode.textureAndSize).Style("top:0.607sh;center:-0.07sh;").SetName("reward_gold").AppendTo(window) as TexturedRect;
				goldIcon = new TexturedRect().SetSprite(gameAtlas["rew_gold"], SpriteSetMode.textureAndSize).Style("top:0.01sh;center:0sh;").SetName("rew_img_gold").AppendTo(goldBack) as TexturedRect;
				goldCount = new Label(font, new Unit(0.03f, SUnit.screenHeight), TextAlign.right, TextVAlign.top).SetText(rew_gold.ToString(), false).Style("right:0.02sh;top:0.065sh;color:#fff;z-index:5;").AppendTo(goldBack).SetName("reward_count") as Label;
				goldCount.SDF_Effect_Stroke(new Color(0.1f, 0.1f, 0.8f), 0.218f, 0.535f);

				crystalBack = new TexturedRect().SetSprite(gameAtlas["reward_back"], SpriteSetMode.textureAndSize).Style("top:0.607sh;center:0.07sh;").SetName("reward_cry").AppendTo(window) as TexturedRect;
				crystalIcon = new TexturedRect().SetSprite(gameAtlas["rew_cry"], SpriteSetMode.textureAndSize).Style("top:0.012sh;center:0sh;").SetName("rew_img_cry").AppendTo(crystalBack) as TexturedRect;
				crystalCount = new Label(font, new Unit(0.03f, SUnit.screenHeight), TextAlign.right, TextVAlign.top).SetText(rew_cry.ToString(), false).Style("right:0.02sh;top:0.065sh;color:#fff;z-index:5;").AppendTo(crystalBack).SetName("reward_count") as Label;
				crystalCount.SDF_Effect_Stroke(new Color(0.1f, 0.1f, 0.8f), 0.218f, 0.535f);

			}
			else if (rew_gold > 0)
			{
				goldBack = new TexturedRect().SetSprite(gameAtlas["reward_back"], SpriteSetMode.textureAndSize).Style("top:0.607sh;center:0sh;").SetName("reward_gold").AppendTo(window) as TexturedRect;
				goldIcon = new TexturedRect().SetSprite(gameAtlas["rew_gold"], SpriteSetMode.textureAndSize).Style("top:0.01sh;center:0sh;").SetName("rew_img_gold").AppendTo(goldBack) as TexturedRect;
				goldCount = new Label(font, new Unit(0.03f, SUnit.screenHeight), TextAlign.right, TextVAlign.top).SetText(rew_gold.ToString(), false).Style("right:0.02sh;top:0.065sh;color:#fff;z-index:5;").AppendTo(goldBack).SetName("reward_count") as Label;
				goldCount.SDF_Effect_Stroke(new Color(0.1f, 0.1f, 0.8f), 0.218f, 0.535f);
			}
			else if (rew_cry > 0)
			{
				crystalBack = new TexturedRect().SetSprite(gameAtlas["reward_back"], SpriteSetMode.textureAndSize).Style("top:0.607sh;center:0sh;").SetName("reward_cry").AppendTo(window) as TexturedRect;
				crystalIcon = new TexturedRect().SetSprite(gameAtlas["rew_cry"], SpriteSetMode.textureAndSize).Style("top:0.012sh;center:0sh;").SetName("rew_img_cry").AppendTo(crystalBack) as TexturedRect;
				crystalCount = new Label(font, new Unit(0.03f, SUnit.screenHeight), TextAlign.right, TextVAlign.top).SetText(rew_cry.ToString(), false).Style("right:0.02sh;top:0.065sh;color:#fff;z-index:5;").AppendTo(crystalBack).SetName("reward_count") as Label;
				crystalCount.SDF_Effect_Stroke(new Color(0.1f, 0.1f, 0.8f), 0.218f, 0.535f);
			}

			// With no positive reward, the button is labelled as a return to the menu instead of
			// done. Both labels call LeaveTable; with no table the button closes this window.
			string buttonTitle = "pvp.window.after_game_statistics.done";
			if (rew_gold <= 0 && rew_cry <= 0) {
				buttonTitle = "pvp.window.after_game_statistics.menu";
			}

			// Default spot for the leave button, centred under the panel.
			string buttonPosition = "center:0sh;top:0.792725sh;";

			// When a rewarded video is ready, the leave button moves left and down to make room
			// for the video offer at centre 0.12sh; the tap handler below moves it back.
			if(Advertisement.Advertisement.active.videoReady) {
				buttonPosition = "center:-0.12sh;top:0.912725sh;";
			}

			// With a table, LeaveTable gets Authorization.StartAuthorization as its callback; with
			// no table, the window removes itself first and then starts authorization directly.
			var button = new BigWoodButton(buttonTitle, () =>
			{
				if (table != null)
					table.LeaveTable(Authorization.StartAuthorization);
				else
				{
					Remove();
					Authorization.StartAuthorization();
				}
			}, AnchorButton.ButtonState.deactive).Style(buttonPosition).AppendTo(window) as BigWoodButton;

			// Gains are green and float upward; losses are red and sink. For add_rating = 20 the
			// text is "+20" and the label ends at top 0.247; for -15 it is "-15" and ends at
			// 0.347.
			var ratingColor = new Color(0, 1, 0, 0);
			var changeRatingText = "+" + add_rating;
			var yoffset = -0.05f;
			// Clamped at zero: a shown value of 10 with add_rating = -15 gives -5, so 0 is
			// displayed.
			var result_rating = temp_raiting + add_rating;
			if(result_rating < 0)
			{
				result_rating = 0;
			}

			if (add_rating < 0)
			{
				ratingColor = new Color(1, 0, 0, 0);
				yoffset = 0.05f;
				changeRatingText = "" + add_rating;
			}
			// Starts with empty text and is filled only when the rating timer fires, so the change
			// is not visible while the window slides in.
			var ChangeRatingLabel = new Label(font, new Unit(0.025f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetText(string.Empty, false)
				.Style("center:0.03sh;top:0.297sh;z-index:5;").SetColor(ratingColor)
				.AppendTo(windowTRect)
				.SetName("ChangeRatingLabel") as Label;

			// Once the window's animation to top 0 finishes after 0.8 s, the leave button is
			// enabled, so it cannot be tapped while the window is still moving.
			window.Animate(0.8f, () =>
			{
				button.State = AnchorButton.ButtonState.active;
				if (add_rating != 0)
				{
					// Half a second after the slide, the change text appears, moves and fades over
					// 1 s, and only then is the main rating label set to the clamped result.
					var ratingTimer = new Timer(0.5f, () =>
					{
						// The window may have been closed before the timer fires, so a removed
						// label is left alone.
						if (ChangeRatingLabel.removed)
							return;
						ChangeRatingLabel.SetText(changeRatingText, false);
						ChangeRatingLabel.Animate(1f, () =>
						{
							ratingLabel.SetText(result_rating.ToString() ,false);
						}, new Top(0.297f + yoffset), new Opacity(0));
					}, "rating_anim_timer");
				}
			}, new Top(0f));

			// Fades in each child of the backdrop over 0.6 s.
			EachChildren(e => e.FadeIn(0.6f));


			// videoReady is read again here; the offer block is built only if it is true at this
			// point.
			bool advert = Advertisement.Advertisement.active.videoReady;
			if(advert)
			{
				var GetAfterGameBonusForWatchAdvert = new TexturedRect().SetSprite(mmAtlas["button"], SpriteSetMode.textureAndSize)
					.Style("center:0.12sh;top:0.864sh;")
					.SetName("GetAfterGameBonusForWatchAdvert")
					.AppendTo(window) as TexturedRect;
				var watchAdvImage = new TexturedRect().SetSprite(gameAtlas["watch_adv_image"], SpriteSetMode.textureAndSize)
					.Style("center:0sh;top:0.011sh;")
					.SetName("watchAdvImage")
					.AppendTo(GetAfterGameBonusForWatchAdvert) as TexturedRect;

				// The fixed "+    5" text matches the 5 gold that VideoViewComplited adds locally.
				var label_bonus1 = new Label(font, new Unit(0.055f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
					.SetText("+    5", false)
					.Style("center:0.111sh;top:0.733sh;width:0.2sh;color:#fff;z-index:5;")
					.AppendTo(window)
					.SetName("label_bonus1") as Label;
				var goldImage = new TexturedRect().SetSprite(mmAtlas["toppanel_gold"], SpriteSetMode.textureAndSize)
					.Style("center:0.12sh;top:0.744sh;")
					.SetName("goldImage")
					.AppendTo(window) as TexturedRect;
				var label_bonus2 = new Label(font, new Unit(0.026f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
					.SetText(Localization.GetString("endgame.advert_text"), false)
					.Style("center:0.12sh;top:0.798sh;width:0.3sh;color:#fff;z-index:5;")
					.AppendTo(window)
					.SetName("label_bonus1") as Label;

				// videoReady is checked again on tap because the video can stop being ready
				// between building the window and the tap.
				GetAfterGameBonusForWatchAdvert.OnTap((Element s, Event e) =>
				{
					if(Advertisement.Advertisement.active.videoReady)
					{
						Advertisement.Advertisement.active.StartRewardedVideo((VideoViewResult result) =>
						{
							if(result == VideoViewResult.FINISHED)
							{
								// Only a FINISHED view earns the bonus, and the award is queued
								// with Application.ExecuteBeforeUpdate instead of running inside
								// the advertisement callback.
								Application.ExecuteBeforeUpdate(VideoViewComplited);
							}
						});

						// Half a second after the tap, the four offer elements are hidden and the
						// leave button goes back to its centred default position.
						var deactiveTimer = new Timer(0.5f, () =>
						{
							GetAfterGameBonusForWatchAdvert.Hide();
							label_bonus1.Hide();
							goldImage.Hide();
							label_bonus2.Hide();
							button.Style("center:0sh;top:0.792725sh;");
						}, "deactive_AfterGameBonus");
					}
					else
					{
						Debug.Log("--- ADS VIDEO NOT READY!!!");
					}
				});
			}
		}

		/// <summary>
		/// Results layout; table must be non-null because its slot count is read, and prize and
		/// rating need at least GetSlotCount() entries, one per seat in slot order.
		/// </summary>
		public Table_GameEnded(Table.Table table, int[] prize, int[] rating, GameEndingStatus status)
		{
			var atlas = Atlas.Get("mainmenu");
			var helpAtlas = Atlas.Get("mainmenu_2");

			SetName("Window_GameEnded")
				.Style("width:100%;height:100%;z-index:30;")
				.AppendToRoot();

			var window = new TexturedRect().SetSprite(helpAtlas["window"], SpriteSetMode.textureAndSize)
				.Style("middle:0.03sh;center:-0.006sh;")
				.SetName("WindowBack")
				.AppendTo(this) as TexturedRect; ;

			var header = new Label(new Unit(0.04f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.Style("center:0sh;top:0.008sh;color:#ffe933;")
				.AppendTo(window)
				.SetName("windowTitle") as Label;

			// Each of the handled statuses sets its header text, and win and lose also play their
			// sound; a status outside these cases leaves the header label empty.
			switch (status)
			{
				case GameEndingStatus.undefiend:
					header.SetText("ИГРА ОКОНЧЕНА")
						.Style("top:0.012sh;");
					break;
				case GameEndingStatus.win:
					header.SetText("ПОБЕДА");
					SoundManager.PlayIntarface(Resources.Load("sound/win") as AudioClip, 1, false,0,1);
					break;
				case GameEndingStatus.lose:
					header.SetText("ПОРАЖЕНИЕ")
						.Style("top:0.01sh;");
					SoundManager.PlayIntarface(Resources.Load("sound/lose") as AudioClip, 1, false,0,1);
					break;
			}

			header.SDF_Effect_Stroke(new Color(0, 0, 0), 0.4f, 0.8f);

			// Stored in the field so the exit button's tap handler can reach the table after the
			// constructor returns.
			this.table = table;

			var tableSlotsCount = table.GetSlotCount();

			// Row i sits at 0.19 + i * 0.04 screen heights, so with three seats the rows fall at
			// 0.19, 0.23 and 0.27.
			var registersStartTop = 0.19f;
			var registersOffset = 0.04f;

			new Label(new Unit(0.02f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SDF_SetThreshold(0.2f, 0.5f)
				.SetText("Игрок")
				.Style("center:-0.12sh;top:0.15sh;z-index:10;color:#777;")
				.AppendTo(window);

			new Label(new Unit(0.02f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SDF_SetThreshold(0.2f, 0.5f)
				.SetText("Золото")
				.Style("center:0.03sh;top:0.15sh;z-index:10;color:#777;")
				.AppendTo(window);

			new Label(new Unit(0.02f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SDF_SetThreshold(0.2f, 0.5f)
				.SetText("Рейтинг")
				.Style("center:0.13sh;top:0.15sh;z-index:10;color:#777;")
				.AppendTo(window);

			for (int i = 0; i < tableSlotsCount; i++)
			{
				// A thin separator is drawn at the top of each row after the first, so it marks
				// the gap between rows.
				if (i != 0)
					new TexturedRect().Style("center:-0.05sh;top:" + (registersStartTop + i * registersOffset) + "sh;width:0.05sh;height:0.01sh;z-index:20;color:#fff3;").AppendTo(window);

				var tableSlot = table.GetPlayer(i);
				int number = i + 1;
				float top = registersStartTop + i * registersOffset;

				var numberCell = new Rect().Style("width:240px;height:20px;center:-0.13sh;top:" + top + "sh;z-index:10;").AppendTo(window);
				var numberLabel = new Label(new Unit(0.02f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
					.SDF_SetThreshold(0.2f, 0.5f)
					.SetText(number + ".").Style("width:300px;height:20px;")
					.AppendTo(numberCell) as Label;

				// Prizes of zero or more are shown green and negative ones red; the rating column
				// below uses the same rule.
				new Label(new Unit(0.02f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
					.SDF_SetThreshold(0.2f, 0.5f)
					.SetText(prize[i].ToString())
					.Style("center:0.03sh;top:" + top + "sh;z-index:10;")
					.AppendTo(window)
					.color = prize[i] >= 0 ? Color.green : Color.red;

				new Label(new Unit(0.02f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
					.SDF_SetThreshold(0.2f, 0.5f)
					.SetText(rating[i].ToString())
					.Style("center:0.13sh;top:" + top + "sh;z-index:10;")
					.AppendTo(window)
					.color = rating[i] >= 0 ? Color.green : Color.red;
			}

			// Exit calls LeaveTable with no callback, unlike the reward layout, which passes
			// Authorization.StartAuthorization.
			var exitButton = new TexturedRect().SetSprite(atlas["button_mid"], SpriteSetMode.textureAndSize)
				.Style("center:0px;bottom:0.1sh;")
				.AppendTo(window)
				.OnTap((Element s, Event e) =>
				{
					this.table.LeaveTable();
				})
				.SetName("Button EXIT");

			var exitLabel = new Label(new Unit(0.03f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetText("В МЕНЮ")
				.Style("width:100%;height:100%;center:0sh;top:0.017sh;color:#fde299;")
				.AppendTo(exitButton)
				.SetName("Button EXIT Label") as Label;
			exitLabel.SDF_Effect_Stroke(new Color(0.3686f, 0.18f, 0.02745f), 0.218f, 0.535f);
		}

		/// <summary>
		/// Runs after a fully watched rewarded video. It requests the after-game advertisement
		/// bonus and adds 5 gold locally at once. If the response carries a gold value, that value
		/// replaces the local total through SetGold.
		/// </summary>
		public void VideoViewComplited()
		{
			Api.Execute("player.getAfterGameBonusForAdvert", (ApiResponse res) =>
			{
				// set fake gold to real!
				if(res.json.ContainsKey("gold"))
				{
					Debug.Log("### SET real GOLD count: "+res["gold"].ToString());
					// Int32.Parse throws FormatException if the gold value is not an integer
					// string.
					PlayerState.SetGold(Int32.Parse(res["gold"].ToString()));
				}

				// Response codes other than ok and invaludRequest fall through without logging.
				switch ((ApiErrorCodes)res.responceState)
				{
					case ApiErrorCodes.ok:
						Debug.Log("player.addCryAdvert => ok");
						break;
					case ApiErrorCodes.invaludRequest:
						Debug.Log("player.addCryAdvert => invaludRequest");
						break;
				}
			}, new QueryParam("foo", "bar"));

			// Runs right after the request is issued, so the 5 gold shows up without waiting for
			// the server.
			PlayerState.AddGold(5);
		}

		/// <summary>
		/// Runs every frame and only rotates when the reward layout has created backlight_1.
		/// </summary>
		public override void Update()
		{
			base.Update();
			if (backlight_1 != null)
			{
				// Turns 20 units per second of real frame time, so at 60 frames per second each
				// frame adds about 0.33 regardless of frame rate.
				Angle += Time.deltaTime * 20;
				backlight_1.SetRotation(Angle);
			}
		}
	}
}
