// Stand-in for the Unity 3.x engine's static services: Time, Input, Application, Screen,
// QualitySettings, SystemInfo, Debug and the attributes the scripts carry. Time advances by the host's
// fixed frame step; Input is the state the host set for this frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			deltaTime = step * timeScale;
			time += deltaTime;
			// Advances by the host's fixed step, not by wall-clock time as in Unity.
			realtimeSinceStartup += step;
			frameCount++;
		}

		internal static void Reset()
		{
			deltaTime = 0;
			time = 0;
			realtimeSinceStartup = 0;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public enum KeyCode { Escape }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static Dictionary<string, bool> next = new Dictionary<string, bool>();
		private static Dictionary<string, bool> now = new Dictionary<string, bool>();
		private static Dictionary<string, bool> before = new Dictionary<string, bool>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Touch[] touchList = new Touch[0];

		public static Vector3 mousePosition { get; internal set; }

		internal static string MouseKey(int button) { return "Mouse" + button; }

		internal static void NextFrame()
		{
			before = now;
			now = new Dictionary<string, bool>(next);
		}

		internal static void Reset()
		{
			next.Clear();
			now.Clear();
			before.Clear();
			axes.Clear();
			touchList = new Touch[0];
			mousePosition = Vector3.zero;
		}

		private static bool Held(Dictionary<string, bool> d, string key)
		{
			bool v;
			return d.TryGetValue(key, out v) && v;
		}

		public static bool GetMouseButton(int button) { return Held(now, MouseKey(button)); }
		public static bool GetMouseButtonDown(int button) { return Held(now, MouseKey(button)) && !Held(before, MouseKey(button)); }
		public static bool GetMouseButtonUp(int button) { return !Held(now, MouseKey(button)) && Held(before, MouseKey(button)); }
		public static bool GetKeyDown(KeyCode key) { return Held(now, key.ToString()) && !Held(before, key.ToString()); }

		public static float GetAxis(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static int touchCount { get { return touchList.Length; } }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public static class Application
	{
		// a desktop player, as the game's PC build runs
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
		public static bool isEditor { get { return false; } }
		public static string loadedLevelName { get; private set; }
		public static int loadedLevel { get; private set; }

		internal static void Reset()
		{
			platform = RuntimePlatform.WindowsPlayer;
			loadedLevelName = "";
			loadedLevel = 0;
		}

		// the scene changes at the end of this frame: what is not DontDestroyOnLoad is destroyed and the
		// host builds the level
		public static void LoadLevel(string name)
		{
			loadedLevelName = name;
			// Counts loads here, so the first LoadLevel gives 1 whatever the scene; in Unity
			// loadedLevel is the build index of the loaded level.
			loadedLevel++;
			EngineHost.LoadLevel(name);
		}

		/// <summary>
		/// Only adds the URL to EngineHost.OpenedURLs; Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { EngineHost.OpenedURLs.Add(url); }

		public static void Quit() { EngineHost.Quit(); }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
		public static bool fullScreen;
		/// <summary>
		/// Always 1024 by 768 at 60 Hz, even after SetResolution; Unity reports the display's
		/// actual current mode.
		/// </summary>
		public static Resolution currentResolution { get { return new Resolution { width = 1024, height = 768, refreshRate = 60 }; } }
		public static void SetResolution(int w, int h, bool full)
		{
			width = w;
			height = h;
			fullScreen = full;
		}
	}

	public static class QualitySettings
	{
		public static int currentLevel { get; private set; }
		public static void SetQualityLevel(int index) { currentLevel = index; }
	}

	public static class SystemInfo
	{
		private static string id;
		// a stable id of this machine
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (id == null)
				{
					string seed = Environment.MachineName;
					try { seed = System.IO.File.ReadAllText("/etc/machine-id").Trim(); } catch (Exception) { }
					using (var md5 = System.Security.Cryptography.MD5.Create())
						id = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(seed))).Replace("-", "").ToLowerInvariant();
				}
				return id;
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.Error.WriteLine(e); }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPCAttribute : Attribute { }
}
