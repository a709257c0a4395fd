// Stand-in for the Unity player's own loop, the engine's part between the scripts: Awake then
// Start for every component, then frames at 60 fps (FixedUpdate, the physics step, Update, due
// Invoke calls). Messages are found by name, public or private; inactive objects get no Update.
// There is no scene geometry, so no collision is detected: the host sends Collisions itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine {
	public static class UnityPlayer {
		internal const float step = 1f / 60f;
		internal static int frame;
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		static readonly List<KeyValuePair<float, Action>> invokes = new List<KeyValuePair<float, Action>> ();
		static readonly HashSet<Component> awoken = new HashSet<Component> ();
		static readonly HashSet<Component> started = new HashSet<Component> ();
		static bool running;

		// True while an Invoke waits for its time.
		public static bool Pending { get { return invokes.Count > 0; } }

		// Loads the scene built so far: Awake, then Start, for every component on a shown object.
		public static void Start () {
			running = true;
			Wake ();
		}

		static void Wake () {
			foreach (MonoBehaviour b in Behaviours ().Where (b => awoken.Add (b))) {
				Call (b, "Awake");
			}
			foreach (MonoBehaviour b in Behaviours ().Where (b => started.Add (b))) {
				Call (b, "Start");
			}
		}

		static List<MonoBehaviour> Behaviours () {
			return objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components.OfType<MonoBehaviour> ()).ToList ();
		}

		// A component added while the scene runs wakes at once and starts before its first Update.
		internal static void Added (Component c) {
			if (running && c is MonoBehaviour && c.gameObject.activeInHierarchy && awoken.Add (c)) {
				Call (c, "Awake");
			}
		}

		internal static void Removed (Component c) {
			c.gameObject.components.Remove (c);
		}

		public static void Frame () {
			frame++;
			Wake ();
			foreach (MonoBehaviour b in Behaviours ()) {
				Call (b, "FixedUpdate");
			}
			foreach (GameObject o in objects.Where (o => o.activeInHierarchy)) {
				Rigidbody body = o.GetComponent<Rigidbody> ();
				if (body != null) {
					body.velocity = body.velocity + body.force * step;
					body.force = Vector3.zero;
					o.transform.position = o.transform.position + body.velocity * step;
				}
			}
			foreach (MonoBehaviour b in Behaviours ()) {
				Call (b, "Update");
			}
			Input.mouseDown = false;
			Input.keyDown = null;
			// Due invokes run in the order of their time; one made now with no delay runs now.
			while (true) {
				int next = -1;
				for (int i = 0; i < invokes.Count; i++) {
					if (invokes[i].Key <= Time.time + 1E-04f && (next < 0 || invokes[i].Key < invokes[next].Key)) {
						next = i;
					}
				}
				if (next < 0) {
					break;
				}
				Action call = invokes[next].Value;
				invokes.RemoveAt (next);
				call ();
			}
		}

		internal static void Schedule (MonoBehaviour target, string methodName, float delay) {
			invokes.Add (new KeyValuePair<float, Action> (Time.time + delay, () => Call (target, methodName)));
		}

		// A tap on a button: the event system selects it and the mouse is down for one frame.
		public static void Tap (GameObject button) {
			EventSystem.current.SetSelectedGameObject (button);
			Input.mouseDown = true;
			Frame ();
		}

		public static void PressKey (KeyCode key) {
			Input.keyDown = key;
			Frame ();
		}

		// The app returns to the foreground.
		public static void Focus () {
			foreach (MonoBehaviour b in Behaviours ()) {
				Call (b, "OnApplicationPause", false);
				Call (b, "OnApplicationFocus", true);
			}
			Application.Focus (true);
		}

		// Closes the app: OnDestroy for every woken component, then an empty scene.
		public static void Quit () {
			foreach (Component c in awoken) {
				Call (c, "OnDestroy");
			}
			objects.Clear ();
			invokes.Clear ();
			awoken.Clear ();
			started.Clear ();
			frame = 0;
			running = false;
		}

		// A float goes to an int parameter rounded, as iTween's values do.
		internal static void Call (Component target, string methodName, object value = null) {
			MethodInfo method = target.GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null) {
				return;
			}
			ParameterInfo[] parameters = method.GetParameters ();
			if (parameters.Length == 1 && parameters[0].ParameterType == typeof (int) && value is float) {
				value = (int) Math.Round ((float) value);
			}
			method.Invoke (target, BindingFlags.DoNotWrapExceptions, null, parameters.Length == 1 ? new object[] { value } : null, null);
		}
	}
}
