using UnityEngine;

public static class Utilities {
	public static float Distance (Vector3 a, Vector3 b) {
		return (a - b).magnitude;
	}

	// True while the device has any connection.
	public static bool isConnected () {
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
