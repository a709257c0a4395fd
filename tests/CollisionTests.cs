/*
 * Checks the ball's reactions to collisions that are sent straight to its OnCollisionEnter and
 * OnCollisionStay messages, because the player loop detects none by itself. Each test starts a
 * round by tapping start and then calling startGame, and runs some frames of flight. It then
 * builds contact points placed relative to the ball's spot on the ring, and a collision from a new
 * wall object that carries the tag under test. The assertions read the ball's tilt, its flight
 * data, its bounce charges and its rigidbody's velocity.
 */
using UnityEngine;
using Xunit;

// Collisions as PhysX would send them to the flying ball, read through ContactSimulator.
public class CollisionTests {
	// A launch at -29 degrees, then frames of flight.
	static Play Flying (int frames) {
		Play play = new Play ();
		// Tap runs one frame with the start button selected, which leaves the arrow at -29;
		// startGame is then called directly to begin the flight.
		UnityPlayer.Tap (play.ui.STARTBUTTON);
		play.ui.startGame ();
		for (int i = 0; i < frames; i++) {
			UnityPlayer.Frame ();
		}
		return play;
	}

	// A contact point this far along the ring's outward normal and its forward tangent.
	static ContactPoint Contact (Ball ball, float outward, float forward) {
		// The ball's position read as a direction from the origin is the outward normal. The
		// tangent swaps its y and z with one sign flip and always has x zero: for a ball at (0, 0,
		// -1) the tangent is (0, 1, 0).
		Vector3 p = ball.transform.position;
		Vector3 normal = p.normalized;
		Vector3 tangent = new Vector3 (0f, -normal.z, normal.y);
		return new ContactPoint (p + normal * outward + tangent * forward);
	}

	static Collision Hit (string tag, params ContactPoint[] contacts) {
		GameObject wall = new GameObject ("Wall");
		// Only the tag differs between the tests' walls: "SideWall" and "Ground" lead to different
		// reactions.
		wall.tag = tag;
		return new Collision (wall.AddComponent<Collider> (), contacts);
	}

	[Fact]
	public void SideWallFlipsTheTilt () {
		using (Play play = Flying (10)) {
			// Read before the hit, so that the flipped sign can be compared afterwards.
			float sideways = play.ball.flightData.startVelocity.x;
			play.ball.gameObject.SendMessage ("OnCollisionEnter", Hit ("SideWall", Contact (play.ball, 0f, 0.5f)));
			// The launch left the tilt at -29. The side wall mirrors it to +29 and negates the
			// sideways start velocity, and the ball stays held.
			Assert.Equal (29f, play.ball.arrowRotation);
			Assert.Equal (-sideways, play.ball.flightData.startVelocity.x);
			Assert.False (play.ball.releasedFromAll);
		}
	}

	[Fact]
	public void ContactBelowOrBehindStartsTheNextJump () {
		using (Play play = Flying (2)) {
			// Within the first 2 frames of a jump the launch surface is ignored.
			int frames = play.ball.flightData.totalFrames;
			play.ball.gameObject.SendMessage ("OnCollisionEnter", Hit ("Ground", Contact (play.ball, -0.5f, 0f)));
			// A contact half a unit inward at frame 2 changes neither the frame counter nor the
			// planned length.
			Assert.Equal (2, play.ball.flightData.currentFrame);
			Assert.Equal (frames, play.ball.flightData.totalFrames);

			UnityPlayer.Frame ();
			// The next planned length is read before the hit, because a broken jump makes it the
			// flight's new frame total.
			int next = play.ball.jumpFrames[0];
			play.ball.gameObject.SendMessage ("OnCollisionEnter", Hit ("Ground", Contact (play.ball, -0.5f, 0f)));
			Assert.True (play.ball.flightData.brokenJump);
			Assert.Equal (next, play.ball.flightData.totalFrames);

			for (int i = 0; i < 3; i++) {
				UnityPlayer.Frame ();
			}
			next = play.ball.jumpFrames[0];
			// A contact slightly inward and behind the ball also starts a jump, which sets the
			// frame counter back to zero.
			play.ball.gameObject.SendMessage ("OnCollisionEnter", Hit ("Ground", Contact (play.ball, -0.2f, -0.5f)));
			Assert.Equal (0, play.ball.flightData.currentFrame);
			Assert.Equal (next, play.ball.flightData.totalFrames);
		}
	}

	[Fact]
	public void APendingBounceTakesOneChargeWhenTheBallHitsTheRing () {
		using (Play play = Flying (3)) {
			Ball ball = play.ball;
			// The first ground contact uses up the jump. With bounce set afterwards, the second
			// contact takes the pending bounce, so bounceCount reaches 2 and the flag is cleared.
			ball.gameObject.SendMessage ("OnCollisionEnter", Hit ("Ground", Contact (ball, -0.5f, 0f)));
			ball.bounce = true;
			ball.gameObject.SendMessage ("OnCollisionEnter", Hit ("Ground", Contact (ball, -0.5f, 0f)));
			Assert.Equal (2, ball.bounceCount);
			Assert.False (ball.bounce);
			// The next jump takes no second charge.
			do {
				// The loop ends once currentFrame wraps back to zero, which means the next jump
				// has begun.
				UnityPlayer.Frame ();
			} while (ball.flightData.currentFrame > 0);
			Assert.Equal (2, ball.bounceCount);
		}
	}

	[Fact]
	public void ContactAheadReleasesTheBallWithAPush () {
		using (Play play = Flying (10)) {
			play.ball.gameObject.SendMessage ("OnCollisionEnter", Hit ("Ground", Contact (play.ball, 0f, 0.5f)));
			Assert.True (play.ball.releasedFromAll);
			Assert.False (play.ball.flightData.isFlying);
			// After a contact ahead the rigidbody owns the motion: its velocity is expected to be
			// 15 long and to point toward negative z.
			Vector3 velocity = play.ball.gameObject.GetComponent<Rigidbody> ().velocity;
			Assert.Equal (15f, velocity.magnitude, 3);
			Assert.True (velocity.z < 0f);
		}
	}

	[Fact]
	public void StayReleasesOnTheFirstContactOutsideTheBand () {
		using (Play play = Flying (10)) {
			Ball ball = play.ball;
			// A single stay contact ahead does not release the ball, and neither does a pair
			// inward and behind. The third stay, whose second contact lies ahead, does.
			ball.gameObject.SendMessage ("OnCollisionStay", Hit ("Ground", Contact (ball, 0f, 0.5f)));
			Assert.False (ball.releasedFromAll);
			ball.gameObject.SendMessage ("OnCollisionStay", Hit ("Ground", Contact (ball, -0.5f, 0f), Contact (ball, -0.5f, -0.2f)));
			Assert.False (ball.releasedFromAll);
			ball.gameObject.SendMessage ("OnCollisionStay", Hit ("Ground", Contact (ball, -0.5f, 0f), Contact (ball, 0f, 0.5f)));
			Assert.True (ball.releasedFromAll);
			Assert.True (ball.gameObject.GetComponent<Rigidbody> ().velocity.z < 0f);
		}
	}
}
