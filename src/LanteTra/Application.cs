// How the host starts the game (stubs/Player does this):
// 1. Fill LanteTra.Application.execitionArgumants (e.g. ["apiServer"] = "http://127.0.0.1:5123/").
// 2. Make one GameObject and add two components to it, in this order: LanteTra.Application, then
//    Durak.GameStart. Awake runs as each is added: Application's syncs the clocks and the GUI
//    camera with the screen, before anything builds a GUI.
// 3. Each frame, set Time and Input and send the MonoBehaviour messages in component order. On the
//    first frame Start reaches GameStart, which builds Durak.Environments.Initialization (its
//    constructor calls InitApplication) and pushes it; Application's Update then runs the whole
//    frame in the order written in Update below (GameStart has no Update), and the push takes
//    effect at the end of it. Destroyed objects are flushed after Update.
using System;
using System.Collections.Generic;
using LanteTra.DataProcess;
using LanteTra.Develop;
using LanteTra.Net;
using LanteTra.UI;
using UnityEngine;

namespace LanteTra
{
	/// <summary>
	/// The per-frame driver and the application-wide statics. localTime is the device clock in Unix
	/// seconds; serverTime is raised by server replies and advances with each local second;
	/// localMillisecond is the fraction of the current second.
	/// </summary>
	public class Application : MonoBehaviour
	{
		public static IDictionary<string, string> execitionArgumants = new Dictionary<string, string>();
		public static event Action onScreenSizeChanged;

		static readonly List<IUpdatableObject> updatables = new List<IUpdatableObject>();
		static int _localTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		static int _localMillisecond;

		public static int localTime { get { return _localTime; } }
		public static int localMillisecond { get { return _localMillisecond; } }
		public static int serverTime { get; set; }

		public static void InitApplication()
		{
			DevTools.Init();
			BundleManager.Init();
			UpdateScreen();
		}

		public static void RegisterUpdatableObject(IUpdatableObject obj)
		{
			if (!updatables.Contains(obj))
				updatables.Add(obj);
		}

		public static void RemoveUpdatableObject(IUpdatableObject obj)
		{
			updatables.Remove(obj);
		}

		public static void ExecuteAfterUpdate(Action action)
		{
			Environment.ExecuteAfterUpdate(action, "Application after update");
		}

		public static void ExecuteBeforeUpdate(Action action)
		{
			Environment.ExecuteBeforeUpdate(action, "Application before update");
		}

		public static void ExternalEval(string script)
		{
			UnityEngine.Application.ExternalEval(script);
		}

		/// <summary>
		/// An event from the web page: its script (Resources "sdk/js/social.vk") calls
		/// SendMessage on this object with a JSON object whose "type" names the event, raised like
		/// a server event.
		/// </summary>
		void RiceEvent(string json)
		{
			Dictionary<string, object> e = (Dictionary<string, object>)Json.Parse(json);
			EvensManager.RiceEvent(e["type"].ToString(), e);
		}

		void Awake()
		{
			UpdateClock();
			UpdateScreen();
		}

		void Update()
		{
			float dt = Time.deltaTime;
			UpdateClock();
			RequestManager.Update();
			SocialAPI.UpdateCycle();
			Timer.UpdateAll(dt);
			// Objects removed during a pass are skipped; objects added during it start next pass.
			foreach (IUpdatableObject obj in updatables.ToArray())
				if (updatables.Contains(obj))
					obj.BeforeUpdate(dt);
			Environment.UpdateCicle();
			foreach (IUpdatableObject obj in updatables.ToArray())
				if (updatables.Contains(obj))
					obj.AfterUpdate(dt);
			DevTools.Update(dt);
			UpdateScreen();
		}

		static void UpdateClock()
		{
			long ms = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			int now = (int)(ms / 1000);
			if (now > _localTime)
				serverTime += now - _localTime;
			_localTime = now;
			_localMillisecond = (int)(ms % 1000);
		}

		static void UpdateScreen()
		{
			if (CameraGUI.UpdateScreen() && onScreenSizeChanged != null)
				onScreenSizeChanged();
		}
	}
}
