/*
 * Flies a ball around a circle of radius `radius` centred on the world origin by following a
 * scripted schedule of hops instead of free physics. StartGame scales a maximum distance by the
 * arrow angle. Go splits that distance into per-hop frame counts and speeds. NextJump takes one
 * entry per hop into flightData. FixedUpdate moves a ghost point along the arc and sets the
 * Rigidbody velocity so the body follows it. Collisions either chain the next hop or call Release,
 * which hands the ball to radial gravity until it nearly stops and GameOver is reported.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Ball : MonoBehaviour {
	public Bridge bridge;
	public Transform camContainer;
	public Camera camera;
	public Transform inside;
	public Transform platform;
	public PhysicMaterial ballPM;
	public GameObject bounceEffect;
	public Transform particleEffect;
	public Transform light;

	public Arrow arrow;


	Rigidbody rB;
	public Vector3 velocity;
	public Vector3 storedVelocity;

	public Vector3 initialPos;
	public float rotation, arrowRotation;
	public float bounceRate;
	public int bounceCount;
	public bool didGameStart = false;
	public bool releasedFromAll = false;
	bool isFirstJump;
	public bool bounce;
	public Vector3 ghostBall;
	Vector3 rotator;
	[SerializeField]
	public FlightData flightData;

	public float jumpDistance;
	public List<float> jumpDistances = new List<float>();
	public List<float> jumpSpeeds = new List<float>();
	public List<int> jumpFrames = new List<int>();
	public float jumpAngle;

	public Vector3 lastPosition;
	public Vector3 ballSpeed;
	/// <summary>
	/// Surface radius; distances are arc lengths, 2πr times the angle turned divided by 360.
	/// </summary>
	public readonly float radius = 954.7155f;
	/// <summary>
	/// Lower end of the camera pitch interpolation in FixedUpdate.
	/// </summary>
	readonly float firstBallHeight = 966.64f;
	/// <summary>
	/// Pulls toward the origin in Gravity; its magnitude is also the g used for scripted hops.
	/// </summary>
	readonly float gravity = -40f;
	readonly float spinRate = 25f;

	public ContactSimulator contactSimulator;
	public Transform contacter;
	public int lap;
	float lastRotation;

	public bool didWatchRewardedVideo = false;

	/// <summary>
	/// Built-in gravity is off because Gravity applies a radial force instead; rB must be cached
	/// before Reset runs.
	/// </summary>
	void Start () {
		rB = gameObject.GetComponent<Rigidbody>();
		rB.constraints = RigidbodyConstraints.FreezeRotation;
		rB.useGravity = false;

		initialPos = transform.position;
		Reset();
	}

	public void StartGame () {
		didGameStart = true;

		ghostBall = initialPos;
		lastPosition = ghostBall;

		jumpDistances.Clear ();
		jumpSpeeds.Clear ();
		jumpFrames.Clear ();

		flightData = new FlightData ();

		float distance = Gamification.maxJumpDistance;
		// Every 6 degrees of arrow tilt removes 10%, e.g. arrowRotation 14 gives round(2.33)=2 and
		// modifier 80, so 80% of the maximum distance.
		float modifier = 100f - Mathf.Round (Mathf.Abs (arrowRotation) / 6f) * 10f;
		distance = Mathf.Round (distance * modifier / 100f);

		Go (distance);
	}

	public void Reset () {
		// Earnings are reported before lap and rotation are zeroed further down, because
		// CurrentDistance reads them.
		if (bridge.earning > 0) {
			float currentDistance = Mathf.Round (CurrentDistance ());
			if (didWatchRewardedVideo) {
				currentDistance *= 2f;
			}
			Gamification.FlightOver (currentDistance);
			Gamification.ResetEarningTime ();
		}
		if (bridge.isLevelComplete) {
			if (Gamification.fakeLevel > 1) {
				Gamification.level = Gamification.LevelForDistance (CurrentDistance ());
				Gamification.fakeLevel = Gamification.level + 2;
			} else {
				Gamification.fakeLevel += 1;
			}
		}
		didWatchRewardedVideo = false;
		bridge.isLevelComplete = false;
		bridge.earning = 0;
		platform.gameObject.SetActive (true);
		arrow.Go ();

		rB.velocity = new Vector3 (0f, 0f, 0f);
		transform.position = initialPos;
		ghostBall = initialPos;

		if (bridge.uiController.isiPhoneX) {
			camera.fieldOfView = 70f;
		} else {
			camera.fieldOfView = 60f;
		}
		camContainer.localRotation = Quaternion.Euler (new Vector3 (45f, 0f, 0f));
		camera.transform.localRotation = Quaternion.Euler (new Vector3 (-30f, 0f, 0f));
		camera.transform.localPosition = new Vector3 (0f, -1.605143f, -4.942666f);

		light.rotation = Quaternion.Euler (new Vector3 (90f, 0f, 0f));

		lap = 0;
		rotation = 0f;
		lastRotation = 0f;
		// No bounce while hopping; Release sets bounciness to 1 when the ball is let go.
		ballPM.bounciness = 0f;

		releasedFromAll = false;
		isFirstJump = true;
		bounceRate = 1f;
		// Caps how many hops the bounce flag can stretch per flight.
		bounceCount = 3;
	}

	public void Go (float distance) {
		// Base speed grows 2.5% per level, e.g. distance 200 at level 0 gives sqrt(100)*6=60.
		// Above level 15 each level adds 0.6 s to the flight time, lowering speed.
		float speed = Mathf.Sqrt (distance / 2f) * (6f * Mathf.Pow (1.025f, Gamification.level));
		if (Gamification.level > 15) {
			float time = distance / speed;
			time += (Gamification.level - 15) * 0.6f;
			speed = distance / time;
		}
		float frames = Mathf.Round (distance / speed * 60f);
		int totalFrames = 0;
		// Each pass takes about half of the remaining frames, rounded to an even count, so 200
		// frames yields hops of 100, then 50 and so on. The last two frames or fewer are dropped.
		while (frames > 2f) {
			float frame = frames / 2f;
			frame = Mathf.Round (frame / 2f) * 2f;
			int endFrame = (int) frame;
			frames -= frame;
			jumpFrames.Add (endFrame);
			totalFrames += endFrame;
		}

		// Speed is recomputed from the frames actually scheduled so the hops still cover the whole
		// distance.
		speed = distance / (totalFrames / 60f);
		float endSpeed = speed;
		jumpSpeeds.Add (endSpeed);
		// Speeds fall linearly, e.g. 4 hops at 60 give 60, 45, 30 and 15.
		for (int i = 0; i < jumpFrames.Count - 1; i++) {
			endSpeed -= speed / jumpFrames.Count;
			jumpSpeeds.Add (endSpeed);
		}

		// Each later hop keeps the length it had at base speed and gets frames recomputed at its
		// lower speed. The frames are rounded to even, or to a multiple of 4 for the last hop, and
		// the speed is then refitted to them.
		for (int i = 1; i < jumpFrames.Count; i++) {
			float dist = jumpFrames [i] * speed / 60f;
			float frame = Mathf.Round  (dist / jumpSpeeds [i] * 60f);
			frame = i < jumpFrames.Count - 1 ? Mathf.Round (frame / 2f) * 2f : Mathf.Round (frame / 4f) * 4f;
			jumpSpeeds [i] = dist / frame * 60f;
			jumpFrames [i] = (int) frame;
		}
		// The last hop is cut to half its frames and followed by three quarter-length hops: one at
		// the same speed, two at half speed, forming a tail of small bounces.
		int lastJump = jumpFrames [jumpFrames.Count - 1];
		float lastSpeed = jumpSpeeds [jumpSpeeds.Count - 1];
		jumpFrames [jumpFrames.Count - 1] = lastJump / 2;
		jumpFrames.Add (lastJump / 4);
		jumpSpeeds.Add (lastSpeed);
		jumpFrames.Add (lastJump / 4);
		jumpSpeeds.Add (lastSpeed / 2f);
		jumpFrames.Add (lastJump / 4);
		jumpSpeeds.Add (lastSpeed / 2f);
		for (int i = 0; i < jumpFrames.Count; i++) {
			jumpDistances.Add (jumpSpeeds [i] * jumpFrames [i] / 60f);
		}
		if (jumpFrames.Count > 3) {
			float extraDistance = 0f;
			for (int i = 1; i < 4; i++) {
				extraDistance += jumpFrames [i] * jumpSpeeds [i] / 60f;
			}

			// Hops 1 to 3 are the ones a bounce can stretch. If all three are stretched by
			// bounceRate, they add exactly maxBounceJumpDistance minus maxJumpDistance.
			bounceRate = 1f + (Gamification.maxBounceJumpDistance - Gamification.maxJumpDistance) / extraDistance;
		}

		isFirstJump = true;
		NextJump (Vector3.zero);
	}

	public void NextJump (Vector3 prevVelocity) {
		// With no hops left the flight ends and the ball stops in place.
		if (jumpFrames.Count == 0) {
			flightData = new FlightData ();
			Release (Vector3.zero, false);
			return;
		}
		float previousAngle = isFirstJump ? 0f : flightData.currentAngle;
		// The previous hop is broken when a collision ended it before its scheduled frame count.
		bool isBroken = !isFirstJump && flightData.currentFrame < flightData.totalFrames;
		flightData = new FlightData ();
		flightData.isFlying = true;
		flightData.g = Mathf.Abs (gravity);
		flightData.firstJump = isFirstJump;
		isFirstJump = false;
		flightData.brokenJump = isBroken;

		flightData.startVelocity = Vector3.zero;
		flightData.startVelocity.z = jumpSpeeds [0];
		jumpSpeeds.RemoveAt (0);
		// Sideways speed is the forward speed scaled by atan of half the arrow angle in radians.
		// OnCollisionEnter flips it at side walls.
		flightData.startVelocity.x = Mathf.Atan (arrowRotation / 2f * Mathf.PI / 180f) * flightData.startVelocity.z;

		flightData.currentTime = 0f;
		flightData.currentFrame = 0;
		flightData.totalFrames = jumpFrames [0];
		jumpFrames.RemoveAt (0);

		flightData.flightTime = flightData.totalFrames / 60f;
		// Launch speed is g·T/2, so the arc returns to its start height after T. For example, 60
		// frames gives T=1, vy=20 and maxHeight=400/80=5.
		flightData.startVelocity.y = flightData.flightTime * flightData.g / 2f;
		flightData.maxHeight = flightData.startVelocity.y * flightData.startVelocity.y / (2f * flightData.g);
		flightData.maxDistance = flightData.flightTime * flightData.startVelocity.z;

		// The bounce flag is spent on one hop, stretching its length while keeping its frame count
		// by raising forward speed.
		if (!flightData.firstJump && bounce && bounceCount > 0) {
			bounceCount--;
			flightData.maxDistance *= bounceRate;
			flightData.startVelocity.z = flightData.maxDistance / flightData.totalFrames * 60f;
			bounce = false;
		}

		if (flightData.firstJump || flightData.brokenJump) {
			// For a first or broken hop the ball starts above the surface, so the parabola is
			// shifted by firstJumpTime. It starts at the current height d=g·T·t0/2 and lands on
			// the surface after T. If t0 exceeds T no such arc fits, and the ball is stopped.
			float distance = Utilities.Distance (transform.position, Vector3.zero) - radius - 0.24f;
			flightData.firstJumpTime = 2f * distance / (flightData.flightTime * flightData.g);
			if (flightData.firstJumpTime > flightData.flightTime) {
				Release (Vector3.zero, true);
				return;
			}
			flightData.startVelocity.y = (flightData.firstJumpTime + flightData.flightTime) * flightData.g / 2f;
			flightData.maxHeight = flightData.startVelocity.y * flightData.startVelocity.y / (2f * flightData.g);
		}

		// When chained from a collision, the predicted next position's distance from the surface
		// point at the same angle is stored. FixedUpdate uses it as a fixed height once the
		// schedule is empty.
		if (prevVelocity.y != 0f && prevVelocity.z != 0f) {
			ghostBall.y = transform.position.y + rB.velocity.y * Time.fixedDeltaTime;
			ghostBall.z = transform.position.z + rB.velocity.z * Time.fixedDeltaTime;
			lastPosition = ghostBall;
			float rotation = Mathf.Atan2 (ghostBall.z, ghostBall.y);
			rotator = new Vector3 (0f, radius * Mathf.Cos (rotation), radius * Mathf.Sin (rotation));
			flightData.collisionHeightDif = Utilities.Distance (ghostBall, rotator);
		}

		flightData.startTime = Time.fixedTime;
		flightData.startAngle = previousAngle;
		flightData.currentAngle = flightData.startAngle;
		// Arc length divided by the radius gives the angle to cover in radians.
		flightData.maxAngle = flightData.startAngle + (flightData.maxDistance / (2f * radius * Mathf.PI) * Mathf.PI * 2f);
		flightData.currentAngleDegree = flightData.currentAngle * 180f / Mathf.PI;
		flightData.maxAngleDegree = flightData.maxAngle * 180f / Mathf.PI;
	}

	private void HideBounceEffect () {
		bounceEffect.SetActive (false);
	}

	/// <summary>
	/// Setting releasedFromAll makes FixedUpdate apply Gravity and stops the scripted hops. Without
	/// drag, or with a zero contact point, the ball just stops. Otherwise it is pushed away from
	/// the contact at speed 15 in the y–z plane.
	/// </summary>
	public void Release (Vector3 contactPos, bool drag) {
		releasedFromAll = true;
		flightData.isFlying = false;

		if (!drag) {
			rB.velocity = Vector3.zero;
			return;
		}
		if (contactPos == Vector3.zero) {
			rB.velocity = Vector3.zero;
			return;
		}
		float speed = 15f;
		ballPM.bounciness = 1f;
		Vector3 velocity = Vector3.zero;

		velocity.y = contactPos.y - transform.position.y;
		velocity.z = contactPos.z - transform.position.z;

		float length = Mathf.Sqrt (velocity.y * velocity.y + velocity.z * velocity.z);

		float yVelocity = velocity.y * speed / length;
		float zVelocity = velocity.z * speed / length;

		rB.velocity = new Vector3 (0f, -yVelocity, -zVelocity);
	}

	private void OnCollisionEnter (Collision collision) {
		if (collision.collider.tag == "SideWall") {
			// Side walls mirror the sideways direction for this hop and the ones after it.
			arrowRotation *= -1f;
			flightData.startVelocity.x *= -1f;
			return;
		}
		if (!releasedFromAll) {
			Vector3 contactPos = collision.contacts [0].point;
			contacter.position = contactPos;
			// Same stretch as in NextJump, but maxAngle must also be refreshed because the hop is
			// already in progress.
			if (!flightData.firstJump && bounce && bounceCount > 0) {
				bounceCount--;
				flightData.maxDistance *= bounceRate;
				flightData.startVelocity.z = flightData.maxDistance / flightData.totalFrames * 60f;
				flightData.maxAngle = flightData.startAngle + (flightData.maxDistance / (2f * radius * Mathf.PI) * Mathf.PI * 2f);
				flightData.maxAngleDegree = flightData.maxAngle * 180f / Mathf.PI;
				bounce = false;
			}
			float angle = contactSimulator.Contact (contacter.localPosition, rotation);
			// A contact angle in (135, 270] counts as the ball landing on the surface. Any other
			// angle releases the ball.
			bool isInside = angle > 135f && angle <= 270f;
			storedVelocity = rB.velocity;
			if (isInside) {
				// Contacts in the first two frames of a hop are ignored so the ball does not
				// re-trigger a hop right after launch.
				if (flightData.currentFrame > 2) {
					rB.velocity = Vector3.zero;
					NextJump (storedVelocity);
				}
			} else {
				Release (contactPos, !isInside);
			}
		}
	}

	private void OnCollisionStay (Collision collision) {
		// When touching at two or more points, the ball is released at the first one outside the
		// landing range.
		if (collision.contacts.Length >= 2 && !releasedFromAll) {
			for (int i = 0; i < collision.contacts.Length; i++) {
				contacter.position = collision.contacts [i].point;
				float angle = contactSimulator.Contact (contacter.localPosition, rotation);
				bool isInside = angle > 135f && angle <= 270f;
				if (!isInside) {
					Release (collision.contacts [i].point, !isInside);
					break;
				}
			}
		}
	}

	void Gravity () {
		Vector3 normalizedPos = (transform.position - Vector3.zero).normalized;
		rB.AddForce (normalizedPos * gravity);
	}

	void FixedUpdate () {
		// Gravity runs whenever the ball is released, even if the game has ended.
		if (releasedFromAll) {
			Gravity ();
		}
		if (!didGameStart)
			return;
		
		float speed = rB.velocity.magnitude;
		if (flightData.isFlying) {
			flightData.currentFrame++;
			// Hop time counts frames at 60 per second, while velocities below divide by
			// fixedDeltaTime.
			flightData.currentTime = flightData.currentFrame / 60f;
			flightData.isRising = flightData.currentTime < flightData.flightTime / 2f;

			float flightProgress = (float) flightData.currentFrame / flightData.totalFrames;
			if (flightData.firstJump && camera.fieldOfView < 70f) {
				// Field of view widens from 60 and stops changing once it reaches 70, at about
				// mid-hop.
				camera.fieldOfView = 60f + flightProgress * 20f;
			}
			if (flightData.firstJump && platform.gameObject.activeSelf && flightData.currentFrame > 30) {
				platform.gameObject.SetActive (false);
			}

			flightData.currentAngle = flightData.startAngle + flightProgress * (flightData.maxAngle - flightData.startAngle);
			flightData.currentDistance = flightData.currentTime / flightData.flightTime * flightData.maxDistance;

			flightData.currentAngleDegree = flightData.currentAngle * 180f / Mathf.PI;
			// rotator is the surface point at currentAngle. The ghost is placed at that point plus
			// the hop height along the same radial direction.
			flightData.currentHeight = Utilities.Distance (ghostBall, Vector3.zero) - radius;
			rotator = new Vector3 (0f, radius * Mathf.Cos (flightData.currentAngle), radius * Mathf.Sin (flightData.currentAngle));
			flightData.currentVelocity.y = flightData.startVelocity.y - flightData.g * flightData.currentTime;

			Vector3 nextCollisionPoint = Vector3.zero;
			float timeForCurrentFrame = flightData.currentTime + flightData.firstJumpTime;
			nextCollisionPoint.y = flightData.startVelocity.y * timeForCurrentFrame - flightData.g * timeForCurrentFrame * timeForCurrentFrame / 2f;
			if (jumpFrames.Count == 0) {
				nextCollisionPoint.y = flightData.collisionHeightDif;
			}
			// Height above the surface is capped at 730.
			if (nextCollisionPoint.y > 730f) {
				nextCollisionPoint.y = 730f;
			}

			ghostBall = new Vector3 (ghostBall.x + flightData.startVelocity.x * Time.fixedDeltaTime, nextCollisionPoint.y * Mathf.Cos (flightData.currentAngle) + rotator.y, nextCollisionPoint.y * Mathf.Sin (flightData.currentAngle) + rotator.z);
			// Velocity is the ghost's displacement per physics step, so the Rigidbody follows the
			// scripted path.
			ballSpeed.x = (ghostBall.x - lastPosition.x) / Time.fixedDeltaTime;
			ballSpeed.y = (ghostBall.y - lastPosition.y) / Time.fixedDeltaTime;
			ballSpeed.z = (ghostBall.z - lastPosition.z) / Time.fixedDeltaTime;
			lastPosition = ghostBall;

			rB.velocity = ballSpeed;
			// Spin is capped at 5 degrees per step only in the positive direction.
			float spinVel = flightData.startVelocity.z / spinRate;
			if (spinVel > 5f) {
				spinVel = 5f;
			}
			float spinVel2 = flightData.startVelocity.x / spinRate;
			if (spinVel2 > 5f) {
				spinVel2 = 5;
			}
			inside.Rotate (new Vector3 (spinVel, 0, spinVel2));
			if (flightData.currentFrame == flightData.totalFrames) {
				NextJump (rB.velocity);
			}
		}

		velocity = rB.velocity;

		// Polar angle from +y toward +z. Atan2 gives -180 to 180, and adding 360 for negative z
		// maps it to 0 to 360.
		rotation = Mathf.Atan2 (transform.position.z, transform.position.y) * 180f / Mathf.PI;
		if (bridge.uiController.is_particleon) {
			particleEffect.localRotation = Quaternion.Euler (new Vector3 (rotation + 180f, 0f, 0f));
		}
		if (transform.position.z < 0f) {
			rotation += 360f;
		}
		// A drop of more than 300 degrees means the ball has wrapped past 360, e.g. from 359 to 1.
		// A released ball rolling back the other way loses a lap.
		if (rotation < lastRotation && Mathf.Abs (rotation - lastRotation) > 300f) {
			lap++;
		}
		if (releasedFromAll && rotation > lastRotation && Mathf.Abs (rotation - lastRotation) > 300f) {
			lap--;
		}
		// A released ball moving backwards spins the inside the opposite way.
		if (releasedFromAll && rotation < lastRotation) {
			inside.Rotate (new Vector3 (-flightData.startVelocity.z / spinRate, 0f, flightData.startVelocity.x / spinRate));
		}
		lastRotation = rotation;
		// Lap 1 at rotation 90 gives 450 degrees, which is 1.25 times the circumference.
		jumpDistance = DistanceForAngle (lap * 360f + rotation);
		bridge.jumpDistance = Mathf.Round (jumpDistance);
		light.rotation = Quaternion.Euler (new Vector3 (90f + rotation, 0f, 0f));

		float heightOnX = Utilities.Distance (ghostBall, Vector3.zero);
		float onAngle = 0f;
		if (heightOnX <= 1350f) {
			// Between firstBallHeight and 1350 the pitch rises linearly by 65 degrees from a base
			// of 45, or 35 for arcs peaking above 1350. From 1350 to 1700 it eases from 100 down
			// to 88, and it never drops below 35.
			float percent = (heightOnX - firstBallHeight) / (1350f - firstBallHeight);
			onAngle = flightData.maxHeight + radius < 1350f ? 45f + percent * 65f : 35f + percent * 65f;

			if (flightData.isRising && flightData.firstJump && onAngle < 45f) {
				onAngle = 45f;
			}
		} else if (heightOnX <= 1700f) {
			float percent = (heightOnX - 1350f) / 350f;
			onAngle = 100f - 12f * percent;
		} else {
			onAngle = 88f;
		}

		if (onAngle < 35f) {
			onAngle = 35f;
		}
		camContainer.localRotation = Quaternion.Euler (new Vector3 (onAngle + flightData.currentAngleDegree, 0f, 0f));
		float cameraRotation = (didGameStart && flightData.isFlying) || releasedFromAll ? -18f : -30f;
		if (flightData.isFlying && flightData.firstJump && flightData.isRising) {
			// On the rising half of the first hop the camera tilts from -30 toward -18. This uses
			// integer halving of totalFrames.
			cameraRotation = -30f + (float)flightData.currentFrame / (flightData.totalFrames / 2) * 12f;
		}
		camera.transform.localRotation = Quaternion.Euler (new Vector3 (cameraRotation, 0f, 0f));
		if (releasedFromAll) {
			// After release, the camera follows the body's real angle instead of the scripted one.
			camContainer.localRotation = Quaternion.Euler (new Vector3 (onAngle + Mathf.Atan2 (transform.position.z, transform.position.y) * 180f / Mathf.PI, 0f, 0f));
		}

		// Clearing didGameStart makes the end-of-flight report run once.
		if (rB.velocity.magnitude < 0.5 && didGameStart && releasedFromAll) {
			didGameStart = false;
			rB.velocity = new Vector3 (0f, 0f, 0f);
			float currentDistance = Mathf.Round (CurrentDistance ());
			bool isRamp = false;
			if (currentDistance >= Gamification.rampDistance ()) {
				isRamp = true;
			}
			bridge.GameOver (Gamification.EarningForFlight (currentDistance), currentDistance, isRamp);
		}
	}

	float DistanceForAngle (float angle) {
		return 2f * radius * Mathf.PI * (angle / 360f);
	}
	float CurrentDistance () {
		return DistanceForAngle (lap * 360f + rotation);
	}

	public GearSuccess StopArrow () {
		arrowRotation = arrow.Stop ();
		// Rounds to the nearest 6-degree band, e.g. 0 gives 5 and 10 gives floor(13/6)=2, so 3.
		int success = (int) Mathf.Floor ((Mathf.Abs (arrowRotation) + 3f) / 6f);
		return (GearSuccess) (5 - success);
	}

	void Update () {
	}
}
