// Stand-in for Unity's scene components: renderers, an orthographic camera looking along +z,
// raycasts against box colliders, the legacy GUI (GUITexture, GUIText), text meshes, particles
// and animation players that keep the state last played. Nothing is drawn.
using System.Linq;

namespace UnityEngine
{
	public sealed class Renderer : Component
	{
		private Material shared;
		private bool own;
		public bool enabled = true;

		/// <summary>The first read gives the renderer its own copy, as in Unity.</summary>
		public Material material
		{
			get
			{
				if (!own) { shared = shared == null ? new Material() : new Material(shared); own = true; }
				return shared;
			}
			set { shared = value; own = false; }
		}

		internal override Component CloneFor(GameObject owner)
		{
			Renderer r = (Renderer)base.CloneFor(owner);
			r.own = false;
			return r;
		}
	}

	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
	}

	public sealed class Animator : Behaviour
	{
		public string state { get; private set; }
		public void Play(string stateName) { state = stateName; }
	}

	public sealed class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		public bool Play() { isPlaying = true; return true; }
	}

	public sealed class TextMesh : Component
	{
		public string text = string.Empty;
		public Color color = new Color(1, 1, 1);
	}

	/// <summary>Screen rect: centred on the viewport position, sized by the scale, widened by pixelInset.</summary>
	public class GUIElement : Behaviour
	{
		public Rect GetScreenRect()
		{
			Vector3 p = transform.position;
			Vector3 s = transform.localScale;
			Rect inset = this is GUITexture t ? t.pixelInset : new Rect();
			float w = s.x * Screen.width, h = s.y * Screen.height;
			return new Rect(p.x * Screen.width - w / 2 + inset.x, p.y * Screen.height - h / 2 + inset.y, w + inset.width, h + inset.height);
		}

		public bool HitTest(Vector3 screenPosition) { return enabled && gameObject.activeInHierarchy && GetScreenRect().Contains(screenPosition); }
	}

	public sealed class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}

	public sealed class GUIText : GUIElement
	{
		public string text = string.Empty;
	}

	public class Collider : Component { }

	public sealed class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	public static class Physics
	{
		/// <summary>The nearest active box collider the ray passes through.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit { distance = float.MaxValue };
			foreach (GameObject go in Engine.Live().Where(g => g.activeInHierarchy))
			{
				BoxCollider box;
				if (!go.TryGetComponent(out box)) continue;
				Vector3 c = go.transform.position + box.center;
				Vector3 s = go.transform.localScale;
				Vector3 half = new Vector3(box.size.x * s.x / 2, box.size.y * s.y / 2, box.size.z * s.z / 2);
				float near = float.MinValue, far = float.MaxValue;
				if (!Slab(ray.origin.x, ray.direction.x, c.x - half.x, c.x + half.x, ref near, ref far)) continue;
				if (!Slab(ray.origin.y, ray.direction.y, c.y - half.y, c.y + half.y, ref near, ref far)) continue;
				if (!Slab(ray.origin.z, ray.direction.z, c.z - half.z, c.z + half.z, ref near, ref far)) continue;
				if (far >= 0 && near < hit.distance) hit = new RaycastHit { collider = box, distance = near };
			}
			return hit.collider != null;
		}

		private static bool Slab(float origin, float dir, float min, float max, ref float near, ref float far)
		{
			if (dir == 0) return origin >= min && origin <= max;
			float a = (min - origin) / dir, b = (max - origin) / dir;
			near = System.Math.Max(near, System.Math.Min(a, b));
			far = System.Math.Min(far, System.Math.Max(a, b));
			return near <= far;
		}
	}

	/// <summary>Orthographic, looking along +z from its position; the screen maps onto a
	/// 2 * orthographicSize high view.</summary>
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 7f;
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.Live().Where(g => g.activeInHierarchy))
				{
					Camera c;
					if (go.TryGetComponent(out c) && c.enabled) return c;
				}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float aspect = (float)Screen.width / Screen.height;
			Vector3 eye = transform.position;
			return new Vector3(eye.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect, eye.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, eye.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			float aspect = (float)Screen.width / Screen.height;
			Vector3 eye = transform.position;
			return new Vector3(((w.x - eye.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width, ((w.y - eye.y) / (2 * orthographicSize) + 0.5f) * Screen.height, w.z - eye.z);
		}

		public Ray ScreenPointToRay(Vector3 p) { return new Ray { origin = ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), direction = new Vector3(0, 0, 1) }; }
	}
}
