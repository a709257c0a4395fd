// Stand-in for the iTween animation plug-in: linear value and move tweens, each a component on its
// target that the frame loop updates until it ends on its "to" value, then removes.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType {
		linear
	}

	Hashtable args;
	float elapsed;
	float from;
	bool started;

	// Tweens still running in the scene.
	public static int Count () {
		return UnityPlayer.objects.Sum (o => o.components.OfType<iTween> ().Count ());
	}

	// Each frame calls "onupdate" on the target's components with the value from "from" to "to".
	public static void ValueTo (GameObject target, Hashtable args) {
		Launch (target, args);
	}

	// Moves the target's y to "y" ("islocal": in its parent's space).
	public static void MoveTo (GameObject target, Hashtable args) {
		Launch (target, args);
	}

	static void Launch (GameObject target, Hashtable args) {
		target.AddComponent<iTween> ().args = args;
	}

	void Update () {
		if (!started) {
			started = true;
			from = args.ContainsKey ("y") ? Y : Convert.ToSingle (args["from"]);
		}
		elapsed += Time.deltaTime;
		float duration = Convert.ToSingle (args["time"]);
		float t = duration > 0f && elapsed < duration ? elapsed / duration : 1f;
		float to = Convert.ToSingle (args.ContainsKey ("y") ? args["y"] : args["to"]);
		float value = from + (to - from) * t;
		if (args.ContainsKey ("y")) {
			Y = value;
		} else {
			gameObject.SendMessage ((string) args["onupdate"], value);
		}
		if (t >= 1f) {
			UnityPlayer.Removed (this);
		}
	}

	float Y {
		get { return args.ContainsKey ("islocal") && (bool) args["islocal"] ? transform.localPosition.y : transform.position.y; }
		set {
			if (args.ContainsKey ("islocal") && (bool) args["islocal"]) {
				transform.localPosition = new Vector3 (transform.localPosition.x, value, transform.localPosition.z);
			} else {
				transform.position = new Vector3 (transform.position.x, value, transform.position.z);
			}
		}
	}
}
