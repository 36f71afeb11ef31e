/*
 * Shows a full-screen modal about the player's energy: a fill bar with a count, a countdown, and
 * two ways to buy unlimited energy, one paid in crystals through a server call and one through the
 * store. The constructor builds every element, picks the first caption from the current energy and
 * unlimited flag, and then hands the layout to changeStats, which runs again on each player-state
 * change. Update redraws the countdown every frame from server time. The store button's price and
 * tap handler come from setEnergyUnlimitProduct, which runs at once if the purchase manager is
 * ready or else on its init event. Close undoes both subscriptions and the escape action before
 * removing the window.
 */
using System;
using UnityEngine;
using LanteTra.UI;
using LanteTra.UI.Font;
using LanteTra.Net;
using LanteTra.Net.Request;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font.Font;
using Event = LanteTra.UI.Event;
using Application = LanteTra.Application;
using Animations = LanteTra.UI.Animations;

namespace Durak.UI
{
	public	class	EnergyWindow	: TexturedRect
	{
		Label windowTitle;
		Rect energy;
		TexturedRect energyBack;
		/// <summary>
		/// Holds the green fill sprite; its width, set as a percentage by changeStats, is what
		/// makes the bar show how full energy is.
		/// </summary>
		Rect energyGreenBackRect;
		TexturedRect energyGreenBack;
		TexturedRect energyImage;
		Label eLabel;
		TexturedRect unlimitIcon;
		string	energyText;
		/// <summary>
		/// Caption for the countdown, created by whichever state branch in the constructor matches
		/// and later relocalized and moved by changeStats.
		/// </summary>
		Label timerLabel;
		Label noLimitMess;
		/// <summary>
		/// Countdown text that Update writes each frame; changeStats empties it when energy is
		/// full, because Update then stops writing it.
		/// </summary>
		Label Timer;
		Atlas atlas;
		Atlas atlas2;
		Atlas game_atlas;
		Font BlocExtCondC;
		TexturedRect buyUnlimitButton;
		TexturedRect buyUnlimitBack;
		TexturedRect BuyUnlimitForMoney_button;
		/// <summary>
		/// Shows the store price on the second buy button once setEnergyUnlimitProduct has read it
		/// from the purchase manager.
		/// </summary>
		Label movieButtonLabel;
		bool unlimit;

		public	EnergyWindow()
		{
			UnityEngine.Debug.Log("EnergyWindow");
			atlas = Atlas.Get("mainmenu");
			atlas2 = Atlas.Get("mainmenu_2");
			game_atlas = Atlas.Get("game");
			BlocExtCondC = Font.Get("BlocExtCondC");
			unlimit = false;
			if(Progress.PlayerState.energyUnlimitTime > Application.serverTime)
				unlimit = true;
			// The window itself is the black backdrop at 80% opacity on z-index 100, covering the
			// screen; all other elements are appended to it or to its child window.
			SetColor(new UnityEngine.Color(0,0,0,0.8f)).Style("width:100%;height:100%;center:0sh;top:0sh;z-index:100;").SetName("EnergySection").AppendToRoot();
			TexturedRect window = new TexturedRect().SetSprite(atlas2["window"], SpriteSetMode.textureAndSize).Style("center:0sh;top:0.2sh;").SetName("window").AppendTo(this) as TexturedRect;
			windowTitle = new Label(new Unit(0.042f,SUnit.screenHeight),TextAlign.center, TextVAlign.top, null).SetLocalization ("energy.title").Style("top:0.0075sh;width:0.5sh;center:0sh;color:#ffffff;").AppendTo(window).SetName("windowTitle") as Label;
			windowTitle.SDF_Effect_Stroke (new Color(0,0,0), 0.4f, 0.8f);
			TexturedRect parrot = new TexturedRect ().SetSprite(atlas["parrot"], SpriteSetMode.textureAndSize).Style ("center:-0.2sh;top:0.088sh;z-index:2;").SetName ("parrot").AppendTo (this) as TexturedRect;
			
			int h = UnityEngine.Screen.height;
			int w = UnityEngine.Screen.width;
			
			// Groups the bar, icon, count and unlimited icon, so moving this one rect moves them
			// all: 0.13sh normally, 0.09sh at zero energy, 0.11sh when unlimited.
			energy = new Rect().Style("top:0.13sh;center:0.01sh;width:0.21sh;height:0.1sh;").SetName("Energy").AppendTo(window) as Rect;
			energyBack = new TexturedRect().SetSprite(atlas["energy_large_blue_back"], SpriteSetMode.textureAndSize).Style("top:0.013sh;left:0.009sh;").AppendTo(energy).SetName("energyBack") as TexturedRect;
			energyGreenBackRect = new Rect().Style("width:100%;height:100%;top:0.001sh;left:0.004sh;").SetName("energyGreenBackRect").AppendTo(energyBack) as Rect;
			energyGreenBack = new TexturedRect().SetSprite(atlas["energy_large_green_back"], SpriteSetMode.textureAndSize).Style("top:0px;left:0px;").AppendTo(energyGreenBackRect).SetName("energyGreenBack") as TexturedRect;
			energyImage = new TexturedRect().SetSprite(atlas["energy_large_icon"], SpriteSetMode.textureAndSize).Style("top:0px;left:0px;z-index:4;").AppendTo(energy).SetName("energyImage") as TexturedRect;
			eLabel = new Label(BlocExtCondC, new Unit(0.043f,SUnit.screenHeight),TextAlign.center, TextVAlign.top,null).SetText("").Style("top:0.02sh;left:0.116sh;z-index:5;").AppendTo(energy).SetName("energyLabel") as Label;
			eLabel.SDF_Effect_Stroke (new Color(0,0,0), 0.15f, 0.1f);
			unlimitIcon = new TexturedRect().SetSprite(atlas["unlimitIconLarge"], SpriteSetMode.textureAndSize).Style("top:0.021sh;center:0.015sh;z-index:6;").AppendTo(energy).SetName("unlimitIcon") as TexturedRect;
			// Starts hidden when energy is limited; changeStats fades it in or out again on every
			// state change.
			if(Progress.PlayerState.energyUnlimit == false)
				unlimitIcon.FadeOut();
			Metrics.LogEvent ("common",
			                  new MetricEventParam("EnergyWindow", "Open"));
			buyUnlimitBack = new TexturedRect().SetSprite(atlas["buy_unlimit_back"], SpriteSetMode.textureAndSize).Style("top:0.35sh;center:0sh;z-index:6;").AppendTo(window).SetName("buy_unlimit_back") as TexturedRect;
			Label unlimitLabel = new Label(BlocExtCondC, new Unit(0.021f,SUnit.screenHeight),TextAlign.left, TextVAlign.top,null).SetLocalization ("energy.nolimit.title").Style("top:0.017sh;left:0.085sh;width:0.2sh;color:#FFF;").AppendTo(buyUnlimitBack).SetName("unlimitLabel") as Label; unlimitLabel.SDF_Effect_Stroke (new Color(0,0,0), 0.5f, 0.35f);
			noLimitMess = new Label(BlocExtCondC, new Unit(0.026f,SUnit.screenHeight),TextAlign.center, TextVAlign.top,null).SetText("").Style("top:0.32sh;center:0.01sh;width:0.35sh;color:#593e6a;").AppendTo(window).SetName("noLimitMess") as Label;
			

			// если безлимит подключен, показываем таймер окончания и скрываем предложение безлимита
			if(Progress.PlayerState.energyUnlimit)
			{
				timerLabel = new Label(BlocExtCondC, new Unit(0.025f,SUnit.screenHeight),TextAlign.center, TextVAlign.top,null).SetLocalization ("energy.temination.title").Style("top:0.21sh;center:0.01sh;width:0.35sh;color:#593e6a;").AppendTo(window).SetName("timerLabel") as Label;
				buyUnlimitBack.Hide();
			}
			else
				buyUnlimitBack.Show();
			// если безлимитное сообщение не подключено, но энергия максимальна, выводим строчки о том что энергии макс и выводит инфо о бесл
			if(Progress.PlayerState.energyUnlimit == false && Progress.PlayerState.energy == Progress.PlayerState.maxEnergy) 
			{
				// Each branch creates its own timerLabel, with a top offset matched to its text;
				// changeStats later reuses the same offsets: 0.25sh for full, 0.235sh for waiting
				// and 0.175sh for empty.
				timerLabel = new Label(BlocExtCondC, new Unit(0.025f,SUnit.screenHeight),TextAlign.center, TextVAlign.top,null).SetLocalization ("energy.max.title").Style("top:0.25sh;center:0.01sh;width:0.35sh;color:#593e6a;").AppendTo(window).SetName("timerLabel") as Label;
				noLimitMess.SetLocalization ("energy.nolimit.mess2");
			}
			// если безлимитное сообщение не подключено, но энергия больше 0 и меньше максимальной, выводим строчки о том что энергии меньше макс и выводит инфо о бесл
			if(Progress.PlayerState.energyUnlimit == false && Progress.PlayerState.energy < Progress.PlayerState.maxEnergy && Progress.PlayerState.energy != 0)
			{
				timerLabel = new Label(BlocExtCondC, new Unit(0.025f,SUnit.screenHeight),TextAlign.center, TextVAlign.top,null).SetLocalization ("energy.wait.title").Style("top:0.235sh;center:0.01sh;width:0.35sh;color:#593e6a;").AppendTo(window).SetName("timerLabel") as Label;
				noLimitMess.SetLocalization ("energy.nolimit.mess2");
			}
			// если безлимитное сообщение не подключено и энергия равна 0
			if(Progress.PlayerState.energyUnlimit == false && Progress.PlayerState.energy == 0 )
			{
				timerLabel = new Label(BlocExtCondC, new Unit(0.025f,SUnit.screenHeight),TextAlign.center, TextVAlign.top,null).SetLocalization ("energy.no_enerty").Style("top:0.175sh;center:0.01sh;width:0.35sh;color:#593e6a;").AppendTo(window).SetName("timerLabel") as Label;
				windowTitle.SetLocalization ("energy.title2");
				noLimitMess.SetLocalization ("energy.nolimit.mess1");
				// At zero energy the energy group moves up from 0.13sh to 0.09sh to make room for
				// the longer caption.
				energy.Style("top:0.09sh;");
			}
			Timer = new Label(BlocExtCondC, new Unit(0.04f,SUnit.screenHeight),TextAlign.center, TextVAlign.top,null).SetText("").Style("center:0.01sh;top:0.27sh;width:0.2sh;color:#ffffff;").AppendTo(window).SetName("TIMER") as Label; Timer.SDF_Effect_Stroke (new Color(0,0,0), 0.18f, 0.2f);
			
			TexturedRect energy_window_close_button = new TexturedRect().SetSprite(atlas["win_close_button"], SpriteSetMode.textureAndSize).Style("center:0.2sh;top:0.198sh;z-index:2;").SetName("win_close_button").AppendTo(this) as TexturedRect;
			// Plays the click sound and then runs Close, so this button and the escape key end the
			// window the same way.
			energy_window_close_button.OnTap(delegate(Element s, Event e) {
				SoundManager.PlayIntarface (Resources.Load ("sound/button_click") as AudioClip, 1, false);	Close();	});
			buyUnlimitButton = new TexturedRect().SetSprite(atlas["energy_window_button"], SpriteSetMode.textureAndSize).Style("center:-0.09sh;top:0.432sh;").SetName("buy_unlimit_button").AppendTo(window) as TexturedRect;

			string priceText = Progress.PlayerState.unlimitPrice.ToString();
			int	priceDigits = priceText.Length;
			Label unlimitPriceLabel = new Label(BlocExtCondC, new Unit(0.045f,SUnit.screenHeight),TextAlign.center, TextVAlign.top,null).SetText(priceText).Style("top:0.0255sh;center:-0.017sh;").AppendTo(buyUnlimitButton).SetName("unlimitPriceLabel") as Label;
			unlimitPriceLabel.SDF_Effect_Stroke (new Color(0,0,0), 0.13f, 0.2f);

			// The crystal icon sits to the right of the price, shifted 0.013sh per digit: a
			// 3-digit price gives 0.011 + 3 × 0.013 = 0.05sh.
			TexturedRect diamondImage = new TexturedRect ().SetSprite(atlas["toppanel_crystal"], SpriteSetMode.textureAndSize).Style ("top:0.026sh;center:" + (0.011f + priceDigits * 0.013f).ToString() + "sh;").AppendTo (buyUnlimitButton).SetName ("diamondImage") as TexturedRect;

			// если еще не подключили безлимит и нажали кнопку - то покупка за камни
			buyUnlimitButton.OnTap(buyUnlimit);
			BuyUnlimitForMoney_button = new TexturedRect().SetSprite(atlas["energy_window_button"], SpriteSetMode.textureAndSize).Style("center:0.1sh;top:0.432sh;").SetName("movie_button").AppendTo(window) as TexturedRect;
			movieButtonLabel = new Label(BlocExtCondC, new Unit(0.043f, SUnit.screenHeight), TextAlign.center, TextVAlign.top, null).SetText("").Style("width:100%;height:100%;center:0sh;top:0.0255sh;color:#86ce1f;").AppendTo(BuyUnlimitForMoney_button).SetName("Button1vs1Label") as Label; movieButtonLabel.SDF_Effect_Stroke (new Color(0,0,0), 0.13f, 0.2f);
			// The label shows this fixed text until setEnergyUnlimitProduct replaces it with the
			// store price.
			movieButtonLabel.SetText ("49 руб", true); 
			// The store button gets its tap handler only in setEnergyUnlimitProduct, so until the
			// purchase manager is initialized a tap on it does nothing.
			if (Durak.Purshasing.PurchasManager.manager.IsInitialized()) {
				setEnergyUnlimitProduct();
			} else {
				Durak.Purshasing.PurchasManager.manager.onInit += setEnergyUnlimitProduct;
			}

			
	
			// Subscribing first and then calling changeStats once makes the starting layout match
			// the current state; Close must remove this handler again.
			Progress.PlayerState.onStateChanged += changeStats;
			changeStats();
			 
			(LanteTra.Environment.current as Durak.Environments.MainMenu).PushEscapeAction(delegate() { Close(); return false;});
		}
		void	Close()
		{
			// The escape action pushed in the constructor is popped here. Push and pop must stay
			// paired, or the escape key would act on a stale entry, so a second call does nothing.
			if (removed)
				return;
			// Removing both handlers keeps later state changes or a late store init from writing
			// to the elements of a removed window.
			Progress.PlayerState.onStateChanged -= changeStats;
			Durak.Purshasing.PurchasManager.manager.onInit -= setEnergyUnlimitProduct;
			(LanteTra.Environment.current as Durak.Environments.MainMenu).PopEscapeAction();
			Remove();
		}
		void setEnergyUnlimitProduct() {
			string productId = "durak.energy.unlimit";
			// The product ID is kept in a local so the tap handler below buys the same product
			// whose price is shown.
			string price = Durak.Purshasing.PurchasManager.manager.getProductPrice(productId);
			string currency_code = Durak.Purshasing.PurchasManager.manager.getProductISOCurrencyCode(productId);
			//Костыль!
			if(price.Length > 3 && price.Substring(price.Length-3 ,3) == ",00")
				price = price.Substring(0, price.Length-3);
			// Every currency branch shrinks the label when the text passes 8 characters. For
			// example, "299,00" is trimmed to "299" and becomes "299₽", which keeps the normal
			// size, while "1 234,56" becomes "1 234,56₽", 9 characters, and drops to 0.034sh at
			// top 0.03sh.
			if(currency_code == "RUB") {
				price = price + "₽";
				if(price.Length > 8){
					movieButtonLabel.SetFontSize(new Unit(0.034f,SUnit.screenHeight));
					movieButtonLabel.Style("top:0.03sh;");
				}
				movieButtonLabel.SetText(price, true);
			} else if(currency_code == "USD") {
				price = price + "$";

				if(price.Length > 8){
					movieButtonLabel.SetFontSize(new Unit(0.034f,SUnit.screenHeight));
					movieButtonLabel.Style("top:0.03sh;");
				}
				movieButtonLabel.SetText(price, true);
			} else if(currency_code == "EUR") {
				price = price + "€";
				
				if(price.Length > 8){
					movieButtonLabel.SetFontSize(new Unit(0.034f,SUnit.screenHeight));
					movieButtonLabel.Style("top:0.03sh;");
				}
				movieButtonLabel.SetText(price, true);
			} else {
				price = price + " " + currency_code;
				
				if(price.Length > 8){
					movieButtonLabel.SetFontSize(new Unit(0.034f,SUnit.screenHeight));
					movieButtonLabel.Style("top:0.03sh;");
				}
				movieButtonLabel.SetText(price, true);
			}

			// The button stays visible, only dimmed, after unlimited energy is bought, so this
			// check keeps a second store purchase from starting.
			BuyUnlimitForMoney_button.OnTap( delegate(Element s, Event e) {
				if (!Progress.PlayerState.energyUnlimit) {
					Metrics.LogEvent ("common", new MetricEventParam ("EnergyWindow", new MetricEventParam("BuyUnlimitStore", "request")));
					Durak.Purshasing.PurchasManager.manager.BuyProductID (productId);
				}
			});
		}
		/// <summary>
		/// Crystal purchase: plays the click sound and sends the request only while energy is
		/// limited; the result arrives in the callback.
		/// </summary>
		public	void	buyUnlimit(Element s, Event e)
		{
				SoundManager.PlayIntarface (Resources.Load ("sound/button_click") as AudioClip, 1, false);	
					if(Progress.PlayerState.energyUnlimit == false)
					{
					Debug.Log("Безлимит не подключен, можно покупать");
					// Buying with crystals is decided on the server. On success, the client takes
					// the crystals left and the end time the server returns.
					Api.Execute("player.buyUnlimitEnergy24h",(ApiResponse res)=>
					                               {
						switch(res.responceState)
						{	
						case (int) ApiErrorCodes.ok:
							if(res.json.ContainsKey("unlimitEndTime"))
							{
								// int.Parse throws if the value's text is not a plain integer. The
								// whole JSON is applied first and the parsed end time is set after
								// it. An ok reply without this key changes nothing.
								int time = int.Parse(res["unlimitEndTime"].ToString());
								Durak.Progress.PlayerState.Apply(res.json);
								Durak.Progress.PlayerState.setUnlimitEndTime(time);
								Metrics.LogEvent ("common",
								                  new MetricEventParam ("EnergyWindow",new MetricEventParam("BuyUnlimitGold","success")));
							}
							break;
						case (int) ApiErrorCodes.account_NotEnoughtGold:
							// Closing first releases the escape action and the subscriptions
							// before the crystal shortage window is appended to the root.
							Close();
							new NotCrystallWindow().AppendToRoot();
							Metrics.LogEvent ("common",
							                  new MetricEventParam ("EnergyWindow",new MetricEventParam("BuyUnlimitGold","not_Enought_gold")));
							break;
						// Response codes other than these three fall through the switch and are
						// ignored.
						case (int) ApiErrorCodes.invaludRequest:
							Debug.Log("player.buyUnlimitEnergy24h => invaludRequest");
							break;
						}
					});
				}
		}
		/// <summary>
		/// Runs every frame, so the countdown stays current without depending on state-change
		/// events.
		/// </summary>
		public	override void	Update()
		{
			base.Update();
			if(Progress.PlayerState.energyUnlimit)
			{
				// Remaining unlimited time in seconds: with an end time of 5000 and a server time
				// of 4100, 900 seconds are formatted.
				int sec = Progress.PlayerState.energyUnlimitTime - Application.serverTime;
				Timer.SetText(Progress.PlayerState.secondsToFormatTime(sec));
			}
			else
			{
				if(Progress.PlayerState.energyUnlimit == false && Progress.PlayerState.energy < Progress.PlayerState.maxEnergy)
				{
					// Time until the next energy point: with a restore time of 1000, a cooldown of
					// 600 and a server time of 1300, 300 seconds remain.
					int sec = Progress.PlayerState.energyRestoreTime + Progress.PlayerState.energyCooldown - Application.serverTime;
					Timer.SetText(Progress.PlayerState.secondsToFormatTime(sec));
				}
			}
		}
		/// <summary>
		/// Shows the unlimited look directly: a full green bar, the unlimited icon and no count,
		/// without touching captions or buttons.
		/// </summary>
		public void	setUnlimitEnergy()
		{
			energyGreenBackRect.Style("width:100%;");
			unlimitIcon.FadeIn();
			energyText = "";
			eLabel.SetText(energyText);
		}
		/// <summary>
		/// Rebuilds the visible state from Progress.PlayerState, so it must handle every
		/// combination the constructor's branches can create.
		/// </summary>
		public void	changeStats()
		{
			if(Progress.PlayerState.energyUnlimit)
			{
				timerLabel.SetLocalization ("energy.temination.title").Style("top:0.202sh;");
				noLimitMess.Hide();
				eLabel.SetText("");
				unlimitIcon.FadeIn();
				energyGreenBackRect.Style("width:100%;");
				energy.Style("top:0.11sh;");
				windowTitle.SetLocalization ("energy.title");
				buyUnlimitBack.Hide();
				// Both buy buttons drop to half opacity while unlimited energy is active, and the
				// else branch restores full opacity.
				buyUnlimitButton.Animate( 0	,
					new Animations.Opacity(0.5f));
				BuyUnlimitForMoney_button.Animate( 0	,
					new Animations.Opacity(0.5f));
			}
			else
			{
				noLimitMess.Show();
				unlimitIcon.FadeOut();
				buyUnlimitBack.Show();
				buyUnlimitButton.Animate( 0	,
					new Animations.Opacity(1f));
				BuyUnlimitForMoney_button.Animate( 0	,
					new Animations.Opacity(1f));
				
				// At zero energy the bar is empty. Otherwise it gets 7% plus the energy's share of
				// the other 93%: 3 of 10 gives (int)27.9 = 27, so 34%, and 10 of 10 gives 100%.
				if(Progress.PlayerState.energy == 0)
				{
					energyGreenBackRect.Style("width:0%;");
					noLimitMess.SetLocalization ("energy.nolimit.mess1");
					energy.Style("top:0.09sh;");
					windowTitle.SetLocalization ("energy.title2");
				}
				else
				{
					// 7% всегда должно быть
					energyGreenBackRect.Style("width:" + (7 + (int)((float)Progress.PlayerState.energy / (float)Progress.PlayerState.maxEnergy * 93)).ToString() + "%;");
					noLimitMess.SetLocalization ("energy.nolimit.mess2");
					
					energy.Style("top:0.13sh;");
					windowTitle.SetLocalization ("energy.title");
				}
				// The count reads like "3/10"; in the unlimited branch it is cleared and the icon
				// is shown in its place.
				eLabel.SetText(Progress.PlayerState.energy.ToString() + "/" + Progress.PlayerState.maxEnergy.ToString());
				
				// если энергия максимальна, выводим сообщение, что энергия макс и нет таймера, куда она восстанавливается
				if(Progress.PlayerState.energy == Progress.PlayerState.maxEnergy)
				{
					timerLabel.SetLocalization ("energy.max.title").Style("top:0.25sh;");
					// Clearing the countdown here is needed because Update stops writing Timer
					// once energy reaches its maximum.
					Timer.SetText("");
				}
					else
				{// если энергия = 0, пишем что ее нет
					if(Progress.PlayerState.energy == 0)
						timerLabel.SetLocalization ("energy.no_enerty").Style("top:0.175sh;");
					else
						// во всех остальных случаях выводим подождите
						timerLabel.SetLocalization ("energy.wait.title").Style("top:0.235sh;");
				}

			}
		}
	}
}
