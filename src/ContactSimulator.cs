/*
 * Positions a marker at a contact, counter-rotates its parent by the ball's polar angle, and
 * returns the marker's world y–z angle in degrees, 0 to 360.
 */
using UnityEngine;

public class ContactSimulator : MonoBehaviour {
	public Transform ball;
	public Transform cP;
	public float contactAngle;

	public float Contact (Vector3 contactPos, float rotation) {
		ball.localRotation = Quaternion.Euler (Vector3.zero);
		cP.localPosition = contactPos;
		ball.localRotation = Quaternion.Euler (new Vector3 (-rotation, 0f, 0f));
		contactAngle = Mathf.Atan2 (cP.position.z, cP.position.y) * 180f / Mathf.PI;
		if (contactAngle < 0f) {
			contactAngle += 360f;
		}
		return contactAngle;
	}

	void Update () {
	}
}
