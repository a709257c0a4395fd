using UnityEngine;

/// <summary>
/// The aiming arrow: while going it swings about the up axis from -30 to +30 degrees and back;
/// Stop halts it and hands back the tilt that aims the launch.
/// </summary>
public class Arrow : MonoBehaviour {
	// Degrees at either end of the swing; StopArrow's grades and the distance modifier end there.
	readonly float maxTilt = 30f;
	// Degrees per second.
	readonly float swingSpeed = 60f;

	bool isGoing;
	float swing;
	float tilt;

	// Starts a new swing from -30 degrees.
	public void Go () {
		isGoing = true;
		swing = 0f;
		Swing ();
	}

	public float Stop () {
		isGoing = false;
		return tilt;
	}

	void Update () {
		if (!isGoing)
			return;
		swing = (swing + swingSpeed * Time.deltaTime) % (4f * maxTilt);
		Swing ();
	}

	// Swing runs 0 to 120 degrees over a whole period: up from -30 to +30, then back.
	void Swing () {
		tilt = swing <= 2f * maxTilt ? swing - maxTilt : 3f * maxTilt - swing;
		transform.localRotation = Quaternion.Euler (new Vector3 (0f, tilt, 0f));
	}
}
