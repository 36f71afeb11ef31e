using LanteTra.UI;
using UnityEngine;
using Durak.UI;

namespace Durak.Environments
{
	public class Initialization : LanteTra.Environment
	{
		public SplashScreen InitSplashScreen;
		
		public Initialization()
		{
			// base init
			ApplicationBaseInit();
			InitBaseUI();
			CheckApplicationLocalization();
			MusicManager.Init();
			SoundManager.CreateSharedListener();
			CommonNotification.Init();
		    PersonalDataPolicyAccapted();

			// authorization
			LanteTra.Application.ExecuteAfterUpdate (Authorization);
			
			// show splash screen

			InitSplashScreen = new SplashScreen();
			InitSplashScreen.AddProgressBar();
			InitSplashScreen.SetProgress(0);

			new LanteTra.Timer(0.2f, () => InitSplashScreen.AddProgress(10), "splash_progress_1");
			new LanteTra.Timer(0.4f, () => InitSplashScreen.AddProgress(10), "splash_progress_2");
			new LanteTra.Timer(0.6f, () => InitSplashScreen.AddProgress(10), "splash_progress_3");
			new LanteTra.Timer(0.8f, () => InitSplashScreen.AddProgress(10), "splash_progress_4");
			new LanteTra.Timer(1.2f, () => InitSplashScreen.AddProgress(10), "splash_progress_5");
			new LanteTra.Timer(1.6f, () => InitSplashScreen.AddProgress(10), "splash_progress_6");
			new LanteTra.Timer(2.4f, () => InitSplashScreen.AddProgress(10), "splash_progress_7");
			new LanteTra.Timer(4f, () => InitSplashScreen.AddProgress(10), "splash_progress_8");
			new LanteTra.Timer(6f, () => InitSplashScreen.AddProgress(10), "splash_progress_9");
		}

        private static void PersonalDataPolicyAccapted()
        {
            Metrics.Init();

            if (Advertisement.Advertisement.active == null)
            {
                Advertisement.Appodeal.Activate();
            }
        }

	    Vector2 GetResolution()
		{
			Vector2 resolution = Vector2.zero;
			#if UNITY_ANDROID
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			
			AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics");
			activity.Call<AndroidJavaObject>("getWindowManager").Call<AndroidJavaObject>("getDefaultDisplay")
					.Call("getRealMetrics", metrics);
			
			resolution = new Vector2(
			                                   metrics.Get<int>("widthPixels"),
                                            metrics.Get<int>("heightPixels")
				);
			#endif

			return resolution;
		}
		
		void AndroidFullScreenActivity()
		{
			#if UNITY_ANDROID
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call("runOnUiThread", new AndroidJavaRunnable( () => {
				
				AndroidJavaClass layoutParamsClass = new AndroidJavaClass("android.view.WindowManager$LayoutParams");
				int FLAG_FULLSCREEN = layoutParamsClass.GetStatic<int>("FLAG_FULLSCREEN");
				int FLAG_FORCE_NOT_FULLSCREEN = layoutParamsClass.GetStatic<int>("FLAG_FORCE_NOT_FULLSCREEN");
				
				AndroidJavaObject window = activity.Call<AndroidJavaObject>("getWindow");
				window.Call("clearFlags", FLAG_FORCE_NOT_FULLSCREEN);
				window.Call("addFlags", FLAG_FULLSCREEN);
			}));
			#endif
		}

		private void ApplicationBaseInit()
		{
			// init manager
			Screen.orientation = ScreenOrientation.AutoRotation;
			Screen.autorotateToLandscapeLeft = false;
			Screen.autorotateToLandscapeRight = false;
			Screen.autorotateToPortrait = true;
			Screen.autorotateToPortraitUpsideDown = true;
			Screen.sleepTimeout = 240;
			Application.targetFrameRate = 40;

			LanteTra.UI.GUI.tapZoneSize = Screen.dpi * 0.02f;

			LanteTra.Application.onScreenSizeChanged += () =>
			{
				LanteTra.UI.GUI.tapZoneSize = Screen.dpi * 0.02f;
			};

			LanteTra.Net.RequestManager.apiServer = LanteTra.Application.execitionArgumants.ContainsKey("apiServer") ? LanteTra.Application.execitionArgumants["apiServer"] : "https://server.example/";
			LanteTra.Application.InitApplication();

			Durak.UI.fitilFire.PreloadPrefab();
			Durak.UI.fitilSpark.PreloadPrefab();
		}

		private void InitBaseUI()
		{
			// инициализируем новый сборщик UI
			GUI = new LanteTra.UI.GUI(this);
			LanteTra.UI.GUI.active = GUI;
			
			// add main font to manager
			LanteTra.UI.Font.Font.AddPixelCorrectFont(
				"System",
				Resources.Load<Texture>("font/common/System"),
				Resources.Load<TextAsset>("font/common/System").text,
				LanteTra.UI.Font.FontRenderMode.destantionField
				);
			LanteTra.UI.Font.Font.SetDefault( LanteTra.UI.Font.Font.Get("System") );

			// pre cache gui atlases
			// sdk
			Atlas.LockTemporary("texture/atlas/mainmenu/", "mainmenu" );
			Atlas.LockTemporary("texture/atlas/mainmenu_2/", "mainmenu_2" );
			Atlas.LockTemporary("texture/atlas/shop/", "shop" );
			Atlas.LockTemporary("texture/atlas/character/", "character");
			Atlas.LockTemporary("texture/atlas/game/", "game" );
			Atlas.LockTemporary("texture/atlas/avatar/", "avatar" );
			Atlas.LockTemporary("texture/atlas/chestSection/", "chestSection" );
			Atlas.LockTemporary("texture/atlas/chest/", "chest" );
			Atlas.LockTemporary("texture/atlas/chest_rewards/", "chest_rewards");
			Atlas.LockTemporary("texture/atlas/phrase_section/", "phrase_section" );
			Atlas.LockTemporary("texture/atlas/emodji_icons/", "emodji_icons" );

			// project
			Atlas.LockTemporary("texture/atlas/emodji_icons/", "emodji_icons" );
		}

		internal void InitPurchasing()
		{
			Purshasing.PurchasManager.Init();
		}

		public string langaugePrefix
		{
			get{ return currentLanguage; }
		}

		private string currentLanguage;
		private void CheckApplicationLocalization()
		{
			currentLanguage = PlayerPrefs.GetString("language", "??");

			switch(currentLanguage)
			{
			case "en":
			case "ru":
				LocalizationInited(currentLanguage);
				break;
			default:
				switch(Application.systemLanguage)
				{
				case SystemLanguage.English:
					PlayerPrefs.SetString("language", "en" );
					LocalizationInited("en");
					break;
				case SystemLanguage.Russian:
					PlayerPrefs.SetString("language", "ru" );
					LocalizationInited("ru");
					break;
				default:
					LocalizationInited("en");
					break;
				}
				break;
			}
		}

		public void LocalizationInited(string language)
		{
			currentLanguage = language;
			switch(language)
			{
			case "fa":
				LanteTra.UI.Font.Font.AddPixelCorrectFont(
					"Default",
					Resources.Load("font/arabic/Default", typeof(Texture)) as Texture,
					(Resources.Load("font/arabic/Default", typeof(TextAsset)) as TextAsset).text,
					LanteTra.UI.Font.FontRenderMode.destantionField);
				
				LanteTra.UI.Font.Font.AddPixelCorrectFont(
					"GalponBlack",
					Resources.Load("font/europian/GalponBlack", typeof(Texture)) as Texture,
					(Resources.Load("font/europian/GalponBlack", typeof(TextAsset)) as TextAsset).text,
					LanteTra.UI.Font.FontRenderMode.destantionField);
				
				LanteTra.UI.Font.Font.AddPixelCorrectFont(
					"MyriadProCond",
					Resources.Load("font/europian/MyriadProCond", typeof(Texture)) as Texture,
					(Resources.Load("font/europian/MyriadProCond", typeof(TextAsset)) as TextAsset).text,
					LanteTra.UI.Font.FontRenderMode.destantionField);
				
				LanteTra.UI.Font.Font.AddPixelCorrectFont(
					"DigitalFond",
					Resources.Load("font/europian/BandwidthBandlessBRK", typeof(Texture)) as Texture,
					(Resources.Load("font/europian/BandwidthBandlessBRK", typeof(TextAsset)) as TextAsset).text,
					LanteTra.UI.Font.FontRenderMode.destantionField);
				
				LanteTra.UI.Font.Font.SetDefault( LanteTra.UI.Font.Font.Get("Default") );
				LanteTra.UI.Font.Font.SetTextDiretcion(LanteTra.UI.Font.TextDirection.rightToLeft);
				LanteTra.UI.Font.Farsi.FarsiCharacterPreprocess.Init();
				LanteTra.UI.Font.Font.SetStringPreprocess(LanteTra.UI.Font.Farsi.FarsiCharacterPreprocess.ProcessString);
				break;
			default:
				LanteTra.UI.Font.Font.AddPixelCorrectFont(
					"Default",
					Resources.Load("font/europian/GalponBlack", typeof(Texture)) as Texture,
					(Resources.Load("font/europian/GalponBlack", typeof(TextAsset)) as TextAsset).text,
					LanteTra.UI.Font.FontRenderMode.destantionField);
				
				LanteTra.UI.Font.Font.AddPixelCorrectFont(
					"BlocExtCondC",
					Resources.Load("font/europian/BlocExtCondC", typeof(Texture)) as Texture,
					(Resources.Load("font/europian/BlocExtCondC", typeof(TextAsset)) as TextAsset).text,
					LanteTra.UI.Font.FontRenderMode.destantionField);
			
				LanteTra.UI.Font.Font.AddPixelCorrectFont(
					"MyriadProCond",
					Resources.Load("font/europian/MyriadProCond", typeof(Texture)) as Texture,
					(Resources.Load("font/europian/MyriadProCond", typeof(TextAsset)) as TextAsset).text,
					LanteTra.UI.Font.FontRenderMode.destantionField);
				
				LanteTra.UI.Font.Font.AddPixelCorrectFont(
					"DigitalFond",
					Resources.Load("font/europian/BandwidthBandlessBRK", typeof(Texture)) as Texture,
					(Resources.Load("font/europian/BandwidthBandlessBRK", typeof(TextAsset)) as TextAsset).text,
					LanteTra.UI.Font.FontRenderMode.destantionField);
				
				LanteTra.UI.Font.Font.SetDefault( LanteTra.UI.Font.Font.Get("Default") );
				LanteTra.UI.Font.Font.SetTextDiretcion(LanteTra.UI.Font.TextDirection.leftToRight);
				break;
			}
			
			// parce resources
			string localPath = "local/" + language + "/GUI/";

			LanteTra.Localization.ParceResourceFolder(language, localPath);
		}

		void Authorization()
		{
			Durak.Authorization.StartAuthorization();
		}
	}
}
