// Stand-in for Unity's rendering, audio and physics components: Camera, Renderer (Mesh, Sprite, Trail),
// TextMesh, ParticleSystem, AudioSource, Rigidbody, Collider, BoxCollider, Physics. They keep what is set on
// them; the camera maps screen to world and back for real (orthographic); Physics tests sphere casts against the world
// bounds of active colliders and sends trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static Camera mainCamera;

		public float orthographicSize { get; set; } = 5f;
		public int cullingMask { get; set; } = -1;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

		/// <summary>The enabled camera tagged MainCamera; one is made on first use if there is none.</summary>
		public static Camera main
		{
			get
			{
				if (mainCamera != null && mainCamera.enabled && mainCamera.gameObject.activeInHierarchy && mainCamera.tag == "MainCamera") return mainCamera;
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.tag == "MainCamera") return mainCamera = c;
				GameObject cam = new GameObject("Main Camera");
				cam.tag = "MainCamera";
				cam.transform.position = new Vector3(0, 0, -10);
				return mainCamera = cam.AddComponent<Camera>();
			}
		}
		internal static void ResetMain() { mainCamera = null; }

		// Orthographic: the screen spans 2 * orthographicSize world units in height, centred on the camera;
		// z is the distance in front of it.
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			float hh = orthographicSize, hw = hh * aspect;
			Vector3 local = new Vector3((s.x / pixelWidth * 2f - 1f) * hw, (s.y / pixelHeight * 2f - 1f) * hh, s.z);
			return transform.position + transform.rotation * local;
		}

		// Where a world point shows on the screen, the other way round.
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			float hh = orthographicSize, hw = hh * aspect;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			return new Vector3((local.x / hw + 1f) / 2f * pixelWidth, (local.y / hh + 1f) / 2f * pixelHeight, local.z);
		}
	}

	public class Renderer : Component
	{
		Material mat = new Material();
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public Material material { get { return mat; } set { mat = value; } }
		public Material sharedMaterial { get { return mat; } set { mat = value; } }
		// A unit square at the object's place and size.
		public Bounds bounds { get { Vector3 s = transform.lossyScale; return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))); } }
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
	}

	// A particle system plays until stopped; one that does not loop ends after its duration plus the
	// particles' lifetime. Emit counts particles.
	public class ParticleSystem : Component
	{
		bool playing;
		float startTime;
		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public int particleCount { get; private set; }
		public bool isPlaying { get { return playing && (loop || Time.time < startTime + duration + startLifetime); } }

		public void Play() { playing = true; startTime = Time.time; }
		public void Stop() { playing = false; }
		public void Clear() { particleCount = 0; }
		public void Emit(int count) { particleCount += Math.Max(0, count); }
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	// An audio source plays its clip to the end (at once when it has none), or until stopped when looping.
	public class AudioSource : Behaviour
	{
		bool playing;
		float startTime;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool isPlaying { get { return playing && (loop || Time.time < startTime + (clip == null ? 0f : clip.length)); } }
		public void Play() { playing = true; startTime = Time.time; }
		public void Stop() { playing = false; }
	}

	// ---- physics ----
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	// A rigidbody keeps its velocity; a force changes it as the engine would (per unit mass).
	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public float mass { get; set; } = 1f;
		public Vector3 velocity { get; set; }
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				default: velocity += force / mass * Time.fixedDeltaTime; break;
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal bool HasRigidbody()
		{
			for (Transform t = transform; t != null; t = t.parent) if (t.gameObject.Find(typeof(Rigidbody)) != null) return true;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		// world bounds: the box's corners through the transform
		public override Bounds bounds
		{
			get
			{
				Vector3 e = size * 0.5f;
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		static IEnumerable<Collider> Colliders(int layerMask)
		{
			foreach (GameObject go in Engine.LiveObjects())
				if (go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
					foreach (Component c in go.components)
						if (c is Collider col && col.enabled && !col.destroyed) yield return col;
		}

		// Slab test of a ray against a box grown by `radius`; gives the entry distance.
		static bool Hit(Bounds b, Vector3 o, Vector3 d, float radius, float max, out float dist)
		{
			Vector3 mn = b.min - Vector3.one * radius, mx = b.max + Vector3.one * radius;
			float tmin = 0f, tmax = max;
			dist = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < mn[i] || o[i] > mx[i]) return false; continue; }
				float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			dist = tmin;
			return true;
		}

		// The colliders a sphere moving from origin along direction touches, nearest first.
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			Vector3 d = direction.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
			{
				float dist;
				if (Hit(c.bounds, origin, d, radius, maxDistance, out dist)) hits.Add(new RaycastHit { collider = c, distance = dist });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		// Trigger messages, as the physics step sends them: for each pair of overlapping colliders on different
		// objects, at least one a trigger and at least one with a rigidbody, OnTriggerEnter on the first frame,
		// OnTriggerStay while they overlap, OnTriggerExit when they part.
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Step()
		{
			List<Collider> all = new List<Collider>(Colliders(-1));
			Bounds[] bounds = new Bounds[all.Count];
			bool[] moving = new bool[all.Count];
			for (int i = 0; i < all.Count; i++) { bounds[i] = all[i].bounds; moving[i] = all[i].HasRigidbody(); }
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !(moving[i] || moving[j])) continue;
					if (bounds[i].Intersects(bounds[j])) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
				}
			HashSet<(Collider, Collider)> before = touching;
			touching = now;
			foreach (var pair in now) Send(pair, before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var pair in before)
				if (!now.Contains(pair) && pair.Item1 && pair.Item2 && pair.Item1.gameObject.activeInHierarchy && pair.Item2.gameObject.activeInHierarchy) Send(pair, "OnTriggerExit");
		}

		static void Send((Collider, Collider) pair, string message)
		{
			Tell(pair.Item1, pair.Item2, message);
			Tell(pair.Item2, pair.Item1, message);
		}
		static void Tell(Collider to, Collider other, string message)
		{
			if (!to || !other) return;
			foreach (Component c in to.gameObject.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) Engine.CallMessage(mb, message, new object[] { other });
		}

		internal static void ResetContacts() { touching.Clear(); }
	}
}
