/*
 * Sets up the game table environment for one server table id. The constructor builds the camera,
 * the GUI, the instantiated table prefab and the card textures, starts a timed splash progress bar
 * and asks the server to connect to the table. The connect callback creates the Table model, binds
 * it to the GUI, parses the definition and joins the players, unless the environment was removed
 * first. Update counts directUpdate down and, at zero, refreshes table state. UpdateState resets
 * the countdown to 2 seconds, so refreshes repeat. Remove tears down the table model and the
 * prefab instance.
 */
using LanteTra;
using LanteTra.Net.Request;
using LanteTra.Net.Sockets;
using LanteTra.UI;
using Durak.Table ;
using UnityEngine;
using Texture = UnityEngine.Texture;

namespace Durak.Environments
{
	public class Table_Classic : Environment
	{
		UDP_Client serverConnection;

		public Durak.Table.Table currentTable;
		public readonly int tableId;
		public UI.GUI_Table_Classic tableGUI;

		/// <summary>
		/// Static pointer to the latest constructed table environment, cleared again in Remove.
		/// </summary>
		static Table_Classic active;

		internal GameObject tableGO;
		public UI.SplashScreen splash;
		public AudioClip music;
		public GameType gameType;

		float sendControlDeley = 0.05f;
		/// <summary>
		/// Seconds until the first state refresh. It starts at 6 and is set back to 2 after each
		/// successful refresh.
		/// </summary>
		float directUpdate = 6f;
	

		public Table_Classic (int tableId, GameType game_type)
		{
			Debug.Log ("Создаём окружение игрового стола");
			active = this;
			serverConnection = new UDP_Client ();
			this.tableId = tableId;
			gameType = game_type;
			camera3d = new MainGameCamera();
			cameraController = new CC_FixedCamera();
			GUI = tableGUI = new UI.GUI_Table_Classic(this);
			GUI.camera3d = camera3d;
			tableGO = Resources.Load( "Prefabs/TableGO", typeof(GameObject) ) as GameObject;
			// The loaded prefab reference is replaced by its scene instance, so tableGO is the
			// live object that Remove destroys.
			tableGO = Object.Instantiate( tableGO );
					Durak.Table.CardsTexturesSet.clubs = Resources.Load( "texture/cards/clubs" ) as Texture;
					Durak.Table.CardsTexturesSet.diamond = Resources.Load( "texture/cards/diamonds" ) as Texture;
					Durak.Table.CardsTexturesSet.hearts = Resources.Load( "texture/cards/hearts" ) as Texture;
					Durak.Table.CardsTexturesSet.spades = Resources.Load( "texture/cards/spade" ) as Texture;
					CardsTexturesSet.shirt = Resources.Load( "texture/cards/shirt" ) as Texture;

			#region splash
			
			splash = new UI.SplashScreen();
			splash.AddProgressBar();
			splash.SetProgress(0);
			
			// Twenty-three steps of 3 from 0.1s to 2.3s add 69. The 9s step adds 5 and the connect
			// response adds 10, so the bar reaches 84 if everything fires.
			new Timer(0.1f, () => splash.AddProgress(3), "splash_progress_1");
			new Timer(0.2f, () => splash.AddProgress(3), "splash_progress_2");
			new Timer(0.3f, () => splash.AddProgress(3), "splash_progress_3");
			new Timer(0.4f, () => splash.AddProgress(3), "splash_progress_4");
			new Timer(0.5f, () => splash.AddProgress(3), "splash_progress_5");
			new Timer(0.6f, () => splash.AddProgress(3), "splash_progress_6");
			new Timer(0.7f, () => splash.AddProgress(3), "splash_progress_7");
			new Timer(0.8f, () => splash.AddProgress(3), "splash_progress_8");
			new Timer(0.9f, () => splash.AddProgress(3), "splash_progress_9");
			new Timer(1f, () => splash.AddProgress(3), "splash_progress_10");
			new Timer(1.1f, () => splash.AddProgress(3), "splash_progress_11");
			new Timer(1.2f, () => splash.AddProgress(3), "splash_progress_12");
			new Timer(1.3f, () => splash.AddProgress(3), "splash_progress_13");
			new Timer(1.4f, () => splash.AddProgress(3), "splash_progress_14");
			new Timer(1.5f, () => splash.AddProgress(3), "splash_progress_15");
			new Timer(1.6f, () => splash.AddProgress(3), "splash_progress_16");
			new Timer(1.7f, () => splash.AddProgress(3), "splash_progress_17");
			new Timer(1.8f, () => splash.AddProgress(3), "splash_progress_18");
			new Timer(1.9f, () => splash.AddProgress(3), "splash_progress_19");
			
			new Timer(2f, () => splash.AddProgress(3), "splash_progress_20");
			new Timer(2.1f, () => splash.AddProgress(3), "splash_progress_21");
			new Timer(2.2f, () => splash.AddProgress(3), "splash_progress_22");
			new Timer(2.3f, () => splash.AddProgress(3), "splash_progress_23");
			new Timer(9f, () => splash.AddProgress(5), "splash_progress_555");

			#endregion

		     
				Api.Execute("table.Connect", (res) =>
				                             {
					splash.AddProgress(10);
					// The response arrives asynchronously. If Remove ran meanwhile, no table is
					// created for an environment that is gone.
					if(_removed) return;
					currentTable = Durak.Table.Table.Create(this);
					tableGUI.SetTable(currentTable);
					currentTable.ParseDefinition(res);
					// The instantiated prefab is attached only when AButton is still null after
					// parsing the definition.
					if (currentTable.AButton == null) currentTable.SetTableGO(tableGO);
					tableGUI.SetTableProperty();
					currentTable.JoinPlayers(res);
			},
				             new QueryParam("table", tableId),
				             new QueryParam("private", false)
				             );
#region music selection...
				// Rating games get their own track and every other game type gets the stakes
				// track. Activation plays whichever was chosen.
				if(gameType == GameType.rating)
					music = Resources.Load<AudioClip>("sound/game_rating");
				else
					music = Resources.Load<AudioClip>("sound/game_stakes");
#endregion

		}

		public override void Activation ()
		{
			base.Activation ();
			LanteTra.UI.MusicManager.Play(music);
			LanteTra.UI.SoundManager.PlayIntarface(Resources.Load("sound/fight_start") as AudioClip, 1f );
		}
		
		public override void Deactivation ()
		{
			base.Deactivation ();
			LanteTra.UI.MusicManager.Disable(false);
		}

		private void RequestFullInformation()
		{
			Api.Execute("table.GetDescription", (res) =>
			            {
				if(_removed) return;
				currentTable = Durak.Table.Table.Create(this);
				currentTable.SetTableGO(tableGO);
				currentTable.ParseDefinition(res);
			});
		}

		public void UpdateState()
		{
			// Until the connect callback creates the table, this returns without resetting
			// directUpdate. The countdown stays at or below zero, so a retry happens every frame.
			if ( currentTable == null ) return;

			directUpdate = 2f;
			currentTable.UpdateStates();
		}

		public override void Update ()
		{
			base.Update ();

			// Example: from 2 seconds at 0.025s per frame, the next refresh runs after 80 frames.
			directUpdate -= Time.deltaTime;

			if(directUpdate <= 0)
			{
				UpdateState();
			}

			if ( currentTable != null ) currentTable.Update();
		}

		public override void Remove ()
		{
			base.Remove ();

			// The null checks cover removal before the connect response has created the table.
			if ( currentTable != null ) currentTable.Remove ();
			if ( tableGO != null ) Object.Destroy( tableGO );

			active = null;
		}
	}
}
