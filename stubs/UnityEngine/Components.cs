// Stand-in for the Unity engine: renderers, materials, sound, text, rigid bodies, sphere colliders, the camera and raycasts.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Material() { name = "Default-Material"; }
		public Material(Material source) { name = source.name; color = source.color; }
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class AudioClip : Object { }

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] shared = { new Material() };
		bool ownCopies;

		void MakeOwnCopies()
		{
			if (ownCopies) return;
			shared = shared.Select(m => new Material(m) { name = m.name + " (Instance)" }).ToArray();
			ownCopies = true;
		}

		/// <summary>The renderer's own copy of its first material, made on first read.</summary>
		public Material material { get { MakeOwnCopies(); return shared[0]; } set { shared[0] = value; } }
		public Material[] materials { get { MakeOwnCopies(); return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); } }
		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); ownCopies = false; } }

		/// <summary>True while the object's position lies in the main camera's view.</summary>
		public bool isVisible
		{
			get
			{
				Camera cam = Camera.main;
				if (cam == null) return false;
				Vector3 v = cam.WorldToViewportPoint(transform.position);
				return v.z > 0 && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
			}
		}
	}

	public class LineRenderer : Renderer
	{
		readonly Vector3[] positions = new Vector3[2];
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class ParticleSystem : Component
	{
		public float emissionRate;
	}

	/// <summary>Sound is not played here; the source keeps its settings.</summary>
	public class AudioSource : Behaviour
	{
		public bool mute;
		public float volume = 1;
		public void PlayOneShot(AudioClip clip) { }
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		Material own;
		public Material material { get { return own ?? (own = new Material()); } set { own = value; } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1;
		/// <summary>Force over mass, taken over one physics step.</summary>
		public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
	}

	/// <summary>A sphere around the object's position.</summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public float radius = 0.5f;
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	/// <summary>A perspective camera 60 degrees high, looking along +z.</summary>
	public class Camera : Behaviour
	{
		const float FieldOfView = 60;

		public static Camera main
		{
			get
			{
				GameObject g = GameObject.FindWithTag("MainCamera");
				return g == null ? null : g.GetComponent<Camera>();
			}
		}

		float HalfHeight(float depth) { return depth * (float)Math.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad); }
		static float Aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 d = p - transform.position;
			float h = HalfHeight(d.z), w = h * Aspect;
			return new Vector3(0.5f + d.x / (2 * w), 0.5f + d.y / (2 * h), d.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		/// <summary>z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			float h = HalfHeight(s.z), w = h * Aspect;
			return transform.position + new Vector3((s.x / Screen.width - 0.5f) * 2 * w, (s.y / Screen.height - 0.5f) * 2 * h, s.z);
		}
	}

	public struct Ray
	{
		Vector3 dir;
		public Vector3 origin;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
		public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
		public override string ToString() { return "Origin: " + origin + ", Dir: " + dir; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider collider;
	}

	public static class Physics
	{
		/// <summary>The nearest enabled collider on a layer in the mask; colliders the ray starts inside are passed.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = float.PositiveInfinity;
			foreach (Collider c in Engine.Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float t;
				if (!Engine.HitSphere(ray, c, out t) || t > maxDistance || t >= best) continue;
				best = t;
				hitInfo.point = ray.origin + ray.direction * t;
				hitInfo.normal = (hitInfo.point - c.transform.position).normalized;
				hitInfo.collider = c;
			}
			return hitInfo.collider != null;
		}
	}
}
