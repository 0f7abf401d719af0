// Stand-in only, not part of Unity's API: the host's side of the engine. Unity itself runs the frame
// loop, builds scenes and feeds Input; here the host program (the example, the tests) does it through
// this class: it runs frames (Start, FixedUpdate, Update, coroutines, Invoke timers, LateUpdate,
// end-of-frame coroutines, deferred destroys, level loads), sets Input for the next frame, registers
// prefabs for Resources.Load, and is told of Application.LoadLevel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		private class Timer
		{
			public MonoBehaviour owner;
			public string method;
			public float due, repeat;
		}

		private class PendingDestroy
		{
			public Object target;
			public float due;
		}

		private static List<GameObject> objects = new List<GameObject>();
		private static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static List<Timer> timers = new List<Timer>();
		private static List<PendingDestroy> destroys = new List<PendingDestroy>();
		private static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		private static string pendingLevel;

		// the length of a frame in seconds (Time.deltaTime at timeScale 1)
		public static float FrameStep = 0.02f;

		// called with the level's name when Application.LoadLevel has emptied the scene: builds the next scene
		public static Action<string> SceneLoader;

		// every level that Application.LoadLevel asked for, in order
		public static readonly List<string> LoadedLevels = new List<string>();

		// URLs that Application.OpenURL was asked to open
		public static readonly List<string> OpenedURLs = new List<string>();

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static void Unregister(GameObject go) { objects.Remove(go); }
		internal static void Track(MonoBehaviour mb) { behaviours.Add(mb); }

		// the GameObjects of the scene (not destroyed, not prefabs), in order of creation
		internal static List<GameObject> SceneObjects()
		{
			return objects.FindAll(go => !go.destroyed && !go.IsAsset);
		}

		// makes a prefab: an object outside the scene, that runs nothing until it is instantiated
		public static GameObject NewPrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.isAsset = true;
			return go;
		}

		// fills each public field of the component that holds no GameObject or component yet with a blank
		// placeholder object named after the field (carrying that component), as a scene would
		public static void FillPlaceholders(Component c)
		{
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.GetValue(c) != null) continue;
				if (f.FieldType == typeof(GameObject)) f.SetValue(c, new GameObject(f.Name));
				else if (f.FieldType == typeof(Transform)) f.SetValue(c, new GameObject(f.Name).transform);
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
					f.SetValue(c, new GameObject(f.Name).AddComponent(f.FieldType));
			}
		}

		// what Resources.Load(path) gives when no text file src/Resources/<path>.txt exists
		public static void RegisterPrefab(string path, Object prefab)
		{
			if (prefab is GameObject) ((GameObject)prefab).isAsset = true;
			prefabs[path] = prefab;
		}
		internal static Object Prefab(string path)
		{
			Object o;
			return prefabs.TryGetValue(path, out o) ? o : null;
		}

		// empties the scene and every engine state: objects, timers, time, input, network, prefs in memory
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null) Guard(go.DestroyNow);
			objects.Clear();
			behaviours.Clear();
			timers.Clear();
			destroys.Clear();
			prefabs.Clear();
			pendingLevel = null;
			LoadedLevels.Clear();
			OpenedURLs.Clear();
			SceneLoader = null;
			Time.Reset();
			Input.Reset();
			Application.Reset();
			Network.Reset();
			PlayerPrefs.Reload();
		}

		internal static void ScheduleDestroy(Object target, float due)
		{
			destroys.Add(new PendingDestroy { target = target, due = due });
		}

		internal static void AddTimer(MonoBehaviour owner, string method, float delay, float repeat)
		{
			timers.Add(new Timer { owner = owner, method = method, due = Time.time + delay, repeat = repeat });
		}
		internal static void CancelTimers(MonoBehaviour owner, string method)
		{
			timers.RemoveAll(t => t.owner == owner && (method == null || t.method == method));
		}
		internal static bool HasTimer(MonoBehaviour owner, string method)
		{
			return timers.Exists(t => t.owner == owner && t.method == method);
		}

		internal static void LoadLevel(string name)
		{
			LoadedLevels.Add(name);
			pendingLevel = name;
		}

		// Input for the frames to come
		public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
		public static void SetMouseButton(int button, bool held) { Input.next[Input.MouseKey(button)] = held; }
		public static void SetKey(KeyCode key, bool held) { Input.next[key.ToString()] = held; }
		public static void SetAxis(string axis, float value) { Input.axes[axis] = value; }
		public static void SetTouches(params Touch[] touches) { Input.touchList = touches; }

		private static void Each(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.Running || mb.owner.IsAsset) continue;
				Guard(() => Messages.Call(mb, message, null));
			}
		}

		private static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		private static void StartPending()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.started || !mb.Running || mb.owner.IsAsset) continue;
				mb.started = true;
				Guard(() => Messages.Call(mb, "Start", null));
			}
		}

		private static void StepCoroutines(bool endOfFrame)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.destroyed) continue;
				foreach (Coroutine c in mb.coroutines.ToArray())
					if (c.Ready(endOfFrame)) c.Step();
			}
		}

		// runs one frame
		public static void Frame()
		{
			behaviours.RemoveAll(mb => mb.destroyed);
			Time.Advance(FrameStep);
			Input.NextFrame();
			Network.Pump();
			StartPending();
			Each("FixedUpdate");
			StartPending();
			Each("Update");
			StepCoroutines(false);
			foreach (Timer t in timers.ToArray())
			{
				if (t.due > Time.time || !timers.Contains(t)) continue;
				if (t.repeat < 0) timers.Remove(t); else t.due += Math.Max(t.repeat, 1e-6f);
				if (!t.owner.destroyed) Guard(() => Messages.Call(t.owner, t.method, null));
			}
			Each("LateUpdate");
			Guard(Network.SendStates);
			StepCoroutines(true);
			foreach (PendingDestroy d in destroys.ToArray())
			{
				if (d.due > Time.time) continue;
				destroys.Remove(d);
				d.target.DestroyNow();
			}
			if (pendingLevel != null) FinishLoad();
		}

		private static void FinishLoad()
		{
			string level = pendingLevel;
			pendingLevel = null;
			foreach (GameObject go in SceneObjects())
				if (go.transform.parent == null && !go.dontDestroyOnLoad) go.DestroyNow();
			timers.RemoveAll(t => t.owner.destroyed);
			if (SceneLoader != null) SceneLoader(level);
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.Running && mb.owner.dontDestroyOnLoad) Guard(() => Messages.Call(mb, "OnLevelWasLoaded", Application.loadedLevel));
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++) Frame();
		}

		// runs frames until the condition holds (true) or maxFrames have run (false); before each
		// frame it waits (up to 10 s) for the replies of the requests sent, so a slow machine does not
		// run into the game's own timeouts
		public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				for (int w = 0; w < 1000 && WWW.pending > 0; w++) System.Threading.Thread.Sleep(10);
				Frame();
			}
			return condition();
		}

		// sends a message to every running behaviour of the scene (the engine's callbacks)
		internal static void Broadcast(string message, object value)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.Running && !mb.owner.IsAsset) Messages.Call(mb, message, value);
		}

		// what the engine does when the player quits: OnApplicationQuit to every behaviour, prefs saved
		public static void Quit()
		{
			Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}
	}
}
