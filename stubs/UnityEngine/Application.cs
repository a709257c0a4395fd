// Stand-in for Unity's static services (UnityEngine): Application, Input, Time, Screen,
// QualitySettings and PlayerPrefs. Input and focus come from the host through UnityPlayer;
// PlayerPrefs live in a plain text file so that progress survives a restart, as on the device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine {
	public enum LogType {
		Error,
		Warning,
		Log
	}

	public enum NetworkReachability {
		NotReachable,
		ReachableViaLocalAreaNetwork
	}

	public enum KeyCode {
		Escape = 27
	}

	public static class Application {
		public delegate void LogCallback (string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;
		public static event Action<bool> focusChanged;

		public static int targetFrameRate = -1;
		// The device's connection; a test may cut it.
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		// No browser here: the address is printed.
		public static void OpenURL (string url) {
			Console.WriteLine ("open URL: " + url);
		}

		internal static void Focus (bool hasFocus) {
			if (focusChanged != null) {
				focusChanged (hasFocus);
			}
		}
	}

	public static class QualitySettings {
		public static int vSyncCount = 1;
	}

	// The device's screen, in pixels; the host may set another.
	public static class Screen {
		public static int width = 1080;
		public static int height = 1920;
	}

	public static class Time {
		public static float deltaTime { get { return UnityPlayer.step; } }
		public static float fixedDeltaTime { get { return UnityPlayer.step; } }
		public static float time { get { return UnityPlayer.frame * UnityPlayer.step; } }
		public static float fixedTime { get { return time; } }
		public static int frameCount { get { return UnityPlayer.frame; } }
	}

	// Holds this frame's tap and key, set by UnityPlayer.
	public static class Input {
		internal static bool mouseDown;
		internal static KeyCode? keyDown;

		public static bool GetMouseButtonDown (int button) { return button == 0 && mouseDown; }
		public static bool GetKeyDown (KeyCode key) { return keyDown == key; }
	}

	// Each value is written through to the file, one "key<TAB>value" line each.
	public static class PlayerPrefs {
		static string path = "playerprefs.txt";
		static Dictionary<string, string> values;

		// Points the prefs at another file and reads it.
		public static void Open (string file) {
			path = file;
			values = null;
		}

		static Dictionary<string, string> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, string> ();
					if (File.Exists (path)) {
						foreach (string line in File.ReadAllLines (path)) {
							string[] pair = line.Split ('\t');
							if (pair.Length == 2) {
								values[pair[0]] = pair[1];
							}
						}
					}
				}
				return values;
			}
		}

		static void Set (string key, string value) {
			Values[key] = value;
			List<string> lines = new List<string> ();
			foreach (KeyValuePair<string, string> pair in values) {
				lines.Add (pair.Key + "\t" + pair.Value);
			}
			File.WriteAllLines (path, lines);
		}

		public static bool HasKey (string key) { return Values.ContainsKey (key); }

		public static int GetInt (string key) {
			int value;
			return HasKey (key) && int.TryParse (values[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		public static float GetFloat (string key) {
			float value;
			return HasKey (key) && float.TryParse (values[key], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
		}

		public static void SetInt (string key, int value) { Set (key, value.ToString (CultureInfo.InvariantCulture)); }
		public static void SetFloat (string key, float value) { Set (key, value.ToString ("R", CultureInfo.InvariantCulture)); }
	}
}
