// Stand-in for Unity's scene objects (UnityEngine): game objects with their components, transforms
// with real parent-child math, and the few physics, camera and animation components the game sets.
// Nothing is rendered; UnityPlayer runs the messages and moves rigidbodies.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class GameObject {
		public string name;
		public string tag = "Untagged";
		bool active = true;
		internal readonly List<Component> components = new List<Component> ();

		// A RectTransform among the components takes the place of the Transform, as in Unity.
		public GameObject (string name, params Type[] components) {
			this.name = name;
			transform = Array.IndexOf (components, typeof (RectTransform)) >= 0 ? new RectTransform () : new Transform ();
			Attach (transform);
			UnityPlayer.objects.Add (this);
		}

		public Transform transform { get; }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value) { active = value; }

		public T GetComponent<T> () where T : Component {
			foreach (Component c in components) {
				if (c is T) {
					return (T) c;
				}
			}
			return null;
		}

		public T AddComponent<T> () where T : Component, new () {
			T c = new T ();
			Attach (c);
			UnityPlayer.Added (c);
			return c;
		}

		void Attach (Component c) {
			c.gameObject = this;
			components.Add (c);
		}

		// Calls the named method, public or private, on every MonoBehaviour of this object.
		public void SendMessage (string methodName, object value = null) {
			foreach (Component c in components.ToArray ()) {
				if (c is MonoBehaviour) {
					UnityPlayer.Call (c, methodName, value);
				}
			}
		}
	}

	public class Component {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3 (1f, 1f, 1f);

		public Transform parent { get; private set; }

		public void SetParent (Transform newParent, bool worldPositionStays) {
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			parent = newParent;
			if (worldPositionStays) {
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		public Vector3 position {
			get { return parent == null ? localPosition : parent.TransformPoint (localPosition); }
			set { localPosition = parent == null ? value : parent.InverseTransformPoint (value); }
		}

		public Quaternion rotation {
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse (parent.rotation) * value; }
		}

		Vector3 TransformPoint (Vector3 p) {
			return position + rotation * Scaled (p, lossyScale, false);
		}

		Vector3 InverseTransformPoint (Vector3 p) {
			return Scaled (Quaternion.Inverse (rotation) * (p - position), lossyScale, true);
		}

		Vector3 lossyScale {
			get {
				return parent == null ? localScale : Scaled (localScale, parent.lossyScale, false);
			}
		}

		static Vector3 Scaled (Vector3 v, Vector3 s, bool divide) {
			return divide ? new Vector3 (v.x / s.x, v.y / s.y, v.z / s.z) : new Vector3 (v.x * s.x, v.y * s.y, v.z * s.z);
		}

		// Rotates about the object's own axes.
		public void Rotate (Vector3 eulers) {
			localRotation = localRotation * Quaternion.Euler (eulers);
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;
	}

	public class MonoBehaviour : Component {
		// Calls the named method after the delay, in seconds of game time.
		public void Invoke (string methodName, float time) {
			UnityPlayer.Schedule (this, methodName, time);
		}
	}

	public enum RigidbodyConstraints {
		FreezeRotation = 112
	}

	// Moved by UnityPlayer's physics step: velocity += force x dt, position += velocity x dt.
	public class Rigidbody : Component {
		public Vector3 velocity;
		public RigidbodyConstraints constraints;
		public bool useGravity = true;
		internal Vector3 force;

		public void AddForce (Vector3 f) {
			force = force + f;
		}
	}

	public class Camera : Component {
		public float fieldOfView = 60f;
	}

	public class PhysicMaterial {
		public float bounciness;
	}

	public class Collider : Component {
	}

	public struct ContactPoint {
		public Vector3 point;

		public ContactPoint (Vector3 point) {
			this.point = point;
		}
	}

	// What PhysX hands to OnCollisionEnter/Stay; here the host or a test makes it.
	public class Collision {
		public Collider collider;
		public ContactPoint[] contacts;

		public Collision (Collider collider, params ContactPoint[] contacts) {
			this.collider = collider;
			this.contacts = contacts;
		}
	}

	// Keeps the state last played; the host fires the clips' animation events.
	public class Animator : Component {
		public float speed = 1f;
		public string playing { get; private set; }

		public void Play (string stateName, int layer, float normalizedTime) {
			playing = stateName;
		}
	}

	public class ParticleSystem : Component {
		public float startSize;
	}

	[AttributeUsage (AttributeTargets.Field)]
	public class SerializeField : Attribute {
	}
}
