using UnityEngine;

/// <summary>
/// The state of the ball's current scripted jump, as Ball sets and reads it frame by frame.
/// </summary>
[System.Serializable]
public struct FlightData {
	public bool isFlying;
	public bool isRising;
	public bool firstJump;
	public bool brokenJump;
	public float g;
	public Vector3 startVelocity;
	public Vector3 currentVelocity;
	public float currentTime;
	public int currentFrame;
	public int totalFrames;
	public float flightTime;
	public float firstJumpTime;
	public float maxHeight;
	public float maxDistance;
	public float currentDistance;
	public float currentHeight;
	public float collisionHeightDif;
	public float startTime;
	public float startAngle;
	public float currentAngle;
	public float maxAngle;
	public float currentAngleDegree;
	public float maxAngleDegree;
}
