// Part of the stand-in for Unity's engine (headless, no renderer): the host's side of it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityStandIn
{
	/// <summary>
	/// What the host drives: settings (screen, folders), input for the next frame, and the frame
	/// itself (clocks, replies, MonoBehaviour messages, end-of-frame destroys and input reset).
	/// </summary>
	public static class Engine
	{
		/// <summary>The folder Resources reads, and the file PlayerPrefs is kept in.</summary>
		public static string resourcesFolder;
		public static string prefsFile;

		class Life
		{
			public bool awoken, enabledCalled, started;
		}

		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly Dictionary<MonoBehaviour, Life> life = new Dictionary<MonoBehaviour, Life>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static readonly List<Touch> nextTouches = new List<Touch>();
		static string nextInput = "";
		static readonly List<KeyCode> nextDown = new List<KeyCode>();
		static float smooth = 1f / 40f;
		static readonly List<Action> posted = new List<Action>();

		/// <summary>Runs the action at the start of the next frame (for engine callbacks that Unity delivers later).</summary>
		internal static void Post(Action action) { posted.Add(action); }

		public static void SetScreen(int width, int height, float dpi)
		{
			Screen.width = width;
			Screen.height = height;
			Screen.dpi = dpi;
		}

		public static void SetPrefsFile(string file)
		{
			prefsFile = file;
			PlayerPrefs.Reload();
		}

		/// <summary>Input of the next frame: touches (Unity's bottom-left pixels), key presses, typed text.</summary>
		public static void AddTouch(int fingerId, Vector2 position, TouchPhase phase)
		{
			nextTouches.Add(new Touch { fingerId = fingerId, position = position, phase = phase });
		}

		/// <summary>As in Unity, Backspace and Return also type '\b' and '\n' (Input.inputString).</summary>
		public static void KeyDown(KeyCode key)
		{
			nextDown.Add(key);
			if (key == KeyCode.Backspace)
				nextInput += "\b";
			else if (key == KeyCode.Return)
				nextInput += "\n";
		}

		public static void TypeText(string text) { nextInput += text; }

		/// <summary>Blocks until every WWW request has its reply (or the timeout passes); true when none is left.</summary>
		public static bool WaitForReplies(int millisecondsTimeout) { return WWW.WaitAll(millisecondsTimeout); }

		/// <summary>
		/// One frame of deltaTime seconds: clocks, input, WWW replies, Start then Update then
		/// LateUpdate of active MonoBehaviours, then the end of frame (destroys, input reset).
		/// Exceptions of a message or callback go to onException (the frame goes on), or are rethrown when unset.
		/// </summary>
		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			Time.frameCount++;
			smooth += (deltaTime - smooth) * 0.2f;
			Time.smoothDeltaTime = smooth;
			Input.currentTouches = nextTouches.ToArray();
			nextTouches.Clear();
			Input.inputString = nextInput;
			nextInput = "";
			foreach (KeyCode k in nextDown)
				Input.down.Add(k);
			nextDown.Clear();
			WWW.Latch();
			Action[] calls = posted.ToArray();
			posted.Clear();
			foreach (Action call in calls)
				Run(call);

			MonoBehaviour[] list = behaviours.ToArray();
			foreach (MonoBehaviour b in list)
				if (Runs(b) && !life[b].started)
				{
					life[b].started = true;
					Send(b, "Start");
				}
			foreach (MonoBehaviour b in list)
				if (Runs(b) && life[b].started)
					Send(b, "Update");
			foreach (MonoBehaviour b in list)
				if (Runs(b) && life[b].started)
					Send(b, "LateUpdate");

			UnityEngine.Object.FlushDestroyed(deltaTime);
			Input.down.Clear();
		}

		/// <summary>Called with the exceptions thrown by MonoBehaviour messages and engine callbacks; when null they are rethrown.</summary>
		public static Action<Exception> onException;

		static bool Runs(MonoBehaviour b) { return b && life.ContainsKey(b) && b.isActiveAndEnabled; }

		static void Send(MonoBehaviour b, string message)
		{
			Dictionary<string, MethodInfo> map;
			Type type = b.GetType();
			if (!messages.TryGetValue(type, out map))
			{
				messages[type] = map = new Dictionary<string, MethodInfo>();
				foreach (string m in new[] { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy" })
				{
					MethodInfo mi = null;
					for (Type t = type; t != null && mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
						mi = t.GetMethod(m, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					if (mi != null)
						map[m] = mi;
				}
			}
			MethodInfo method;
			if (!map.TryGetValue(message, out method))
				return;
			Run(() => method.Invoke(b, null));
		}

		static void Run(Action call)
		{
			try
			{
				call();
			}
			catch (Exception e)
			{
				Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				if (onException == null)
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(inner).Throw();
				onException(inner);
			}
		}

		// Awake and OnEnable as Unity sends them when a behaviour becomes active
		static void Activate(MonoBehaviour b)
		{
			Life l = life[b];
			if (!b.gameObject.activeInHierarchy)
				return;
			if (!l.awoken)
			{
				l.awoken = true;
				Send(b, "Awake");
			}
			if (b.enabled && !l.enabledCalled && life.ContainsKey(b))
			{
				l.enabledCalled = true;
				Send(b, "OnEnable");
			}
		}

		static void Deactivate(MonoBehaviour b)
		{
			Life l = life[b];
			if (l.enabledCalled)
			{
				l.enabledCalled = false;
				Send(b, "OnDisable");
			}
		}

		internal static void Added(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null)
				return;
			behaviours.Add(b);
			life[b] = new Life();
			Activate(b);
		}

		internal static void Cloned(GameObject root)
		{
			foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(true))
				Added(b);
		}

		internal static void Destroying(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			Life l;
			if (b == null || !life.TryGetValue(b, out l))
				return;
			Deactivate(b);
			if (l.awoken)
				Send(b, "OnDestroy");
			life.Remove(b);
			behaviours.Remove(b);
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (life.ContainsKey(b) && Under(b.transform, go.transform))
				{
					if (nowActive)
						Activate(b);
					else
						Deactivate(b);
				}
		}

		static bool Under(Transform t, Transform root)
		{
			for (; t != null; t = t.parent)
				if (t == root)
					return true;
			return false;
		}

		internal static void EnabledChanged(Behaviour c, bool enabled)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || !life.ContainsKey(b))
				return;
			if (enabled)
				Activate(b);
			else
				Deactivate(b);
		}
	}
}
