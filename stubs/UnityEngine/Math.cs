// Stand-in for Unity's math types (UnityEngine): vectors, rotations, Mathf and colours, with the
// engine's own conventions (left-handed axes, Euler angles applied Z, then X, then Y).
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3 (0f, 0f, 0f); } }

		public float magnitude { get { return (float) Math.Sqrt (x * x + y * y + z * z); } }

		public Vector3 normalized {
			get {
				float length = magnitude;
				return length > 1E-05f ? this / length : zero;
			}
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator / (Vector3 a, float d) { return new Vector3 (a.x / d, a.y / d, a.z / d); }
		/// <summary>
		/// Compares exactly, component by component, unlike Unity, whose == treats two vectors as
		/// equal when the squared length of their difference is under about 1e-10.
		/// </summary>
		public static bool operator == (Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }

		public override bool Equals (object other) { return other is Vector3 && this == (Vector3) other; }
		public override int GetHashCode () { return HashCode.Combine (x, y, z); }
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion (0f, 0f, 0f, 1f); } }

		// Rotates about Z first, then X, then Y, as Unity does.
		public static Quaternion Euler (Vector3 euler) {
			return Axis (euler.y, 0f, 1f, 0f) * Axis (euler.x, 1f, 0f, 0f) * Axis (euler.z, 0f, 0f, 1f);
		}

		static Quaternion Axis (float degrees, float ax, float ay, float az) {
			double half = degrees * Math.PI / 360.0;
			float s = (float) Math.Sin (half);
			return new Quaternion (ax * s, ay * s, az * s, (float) Math.Cos (half));
		}

		public static Quaternion Inverse (Quaternion q) { return new Quaternion (-q.x, -q.y, -q.z, q.w); }

		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion (
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			// v + 2w(q x v) + 2 q x (q x v)
			float tx = 2f * (q.y * v.z - q.z * v.y);
			float ty = 2f * (q.z * v.x - q.x * v.z);
			float tz = 2f * (q.x * v.y - q.y * v.x);
			return new Vector3 (
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}
	}

	public static class Mathf {
		public const float PI = (float) Math.PI;
		// Halves round to the even neighbour, as .NET's Math.Round does.
		public static float Round (float f) { return (float) Math.Round (f); }
		public static float Abs (float f) { return Math.Abs (f); }
		public static float Floor (float f) { return (float) Math.Floor (f); }
		public static float Ceil (float f) { return (float) Math.Ceiling (f); }
		public static float Sqrt (float f) { return (float) Math.Sqrt (f); }
		public static float Pow (float f, float p) { return (float) Math.Pow (f, p); }
		public static float Sin (float f) { return (float) Math.Sin (f); }
		public static float Cos (float f) { return (float) Math.Cos (f); }
		public static float Atan (float f) { return (float) Math.Atan (f); }
		public static float Atan2 (float y, float x) { return (float) Math.Atan2 (y, x); }
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Color32 {
		public byte r, g, b, a;

		public Color32 (byte r, byte g, byte b, byte a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color (Color32 c) {
			return new Color (c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		}
	}
}
