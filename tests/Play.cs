using System;
using System.IO;
using System.Reflection;
using Stores;
using UnityEngine;
using Xunit;

// Tests share the engine's static state (the loop, PlayerPrefs, Gamification, the service).
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// The example's scene, launched on a prefs file of its own, with what it prints captured.
/// </summary>
public sealed class Play : IDisposable {
	public readonly GameScene scene;
	public readonly string prefs;
	readonly StringWriter output = new StringWriter ();
	readonly TextWriter console = Console.Out;

	// A first start; with prefs, a restart on that file, after change has edited it.
	public Play (string prefs = null, Action change = null) {
		UnityPlayer.Quit ();
		this.prefs = prefs ?? Path.Combine (Path.GetTempPath (), Guid.NewGuid () + ".prefs");
		PlayerPrefs.Open (this.prefs);
		if (change != null) {
			change ();
		}
		typeof (Gamification).GetField ("isInited", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, false);
		typeof (PublishingService).GetField ("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, null);
		Console.SetOut (output);
		scene = GameScene.Build ();
		scene.Launch ();
	}

	// A second start, hours after the first one, on its prefs as change leaves them.
	public static Play Restart (float hours, Action change = null) {
		string prefs;
		using (Play first = new Play ()) {
			prefs = first.prefs;
		}
		return new Play (prefs, () => {
			PlayerPrefs.SetFloat ("LastLaunch", PlayerPrefs.GetFloat ("LastLaunch") - hours * 3600f);
			if (change != null) {
				change ();
			}
		});
	}

	public UIController ui { get { return scene.ui; } }
	public Bridge bridge { get { return scene.bridge; } }
	public Ball ball { get { return scene.ball; } }

	// Runs the command and answers what it printed.
	public string Run (string command) {
		output.GetStringBuilder ().Clear ();
		scene.Run (command);
		return output.ToString ();
	}

	public static string Text (GameObject holder) {
		return holder.GetComponent<UnityEngine.UI.Text> ().text;
	}

	public void Dispose () {
		scene.Quit ();
		Console.SetOut (console);
	}
}
