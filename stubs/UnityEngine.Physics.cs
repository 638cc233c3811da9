// Stand-in for the Unity engine (UnityEngine), physics: trigger colliders (BoxCollider2D,
// CircleCollider2D, 3D BoxCollider), trigger events each fixed step, Physics2D.Raycast,
// Physics.Raycast and LayerMask. Shapes are taken in world space from the transform's position,
// rotation about z and scale. Two colliders meet only if at least one is a trigger; colliders on
// the same object or on an object and its descendant never meet (they stand for one body).
// Touching edges do not count as overlap. See UnityEngine.cs for the host hooks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
			{ { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "characterControl", 8 }, { "NotEffectByLight", 9 }, { "map", 10 } };
		/// <summary>A fixed number per name: the table above, other names the next free number (stable for the process).</summary>
		public static int NameToLayer(string name)
		{
			if (name == null) return -1;
			if (!layers.TryGetValue(name, out int l))
			{
				l = 11;
				while (layers.ContainsValue(l)) l++;
				layers[name] = l;
			}
			return l;
		}
	}

	// A 2D shape in world space: an oriented box (centre, axes u/v, half sizes) or a circle.
	internal struct Shape
	{
		public bool circle;
		public Vector2 c, u, v;
		public float hx, hy, r;
		public float z, hz;   // 3D boxes: centre z and half depth

		public bool Contains(Vector2 p)
		{
			var d = p - c;
			if (circle) return d.sqrMagnitude <= r * r;
			return Math.Abs(Vector2.Dot(d, u)) <= hx && Math.Abs(Vector2.Dot(d, v)) <= hy;
		}

		const float Eps = 1e-4f;

		public static bool Overlap(Shape a, Shape b)
		{
			float ra0 = a.circle ? a.r : (float)Math.Sqrt(a.hx * a.hx + a.hy * a.hy), rb0 = b.circle ? b.r : (float)Math.Sqrt(b.hx * b.hx + b.hy * b.hy);
			if ((a.c - b.c).sqrMagnitude >= (ra0 + rb0) * (ra0 + rb0)) return false;
			if (a.circle && b.circle) return (a.c - b.c).magnitude < a.r + b.r - Eps;
			if (a.circle) return CircleBox(a, b);
			if (b.circle) return CircleBox(b, a);
			return !(Separated(a, b, a.u) || Separated(a, b, a.v) || Separated(a, b, b.u) || Separated(a, b, b.v));
		}

		static bool Separated(Shape a, Shape b, Vector2 axis)
		{
			float ra = a.hx * Math.Abs(Vector2.Dot(a.u, axis)) + a.hy * Math.Abs(Vector2.Dot(a.v, axis));
			float rb = b.hx * Math.Abs(Vector2.Dot(b.u, axis)) + b.hy * Math.Abs(Vector2.Dot(b.v, axis));
			return Math.Abs(Vector2.Dot(b.c - a.c, axis)) >= ra + rb - Eps;
		}

		static bool CircleBox(Shape circle, Shape box)
		{
			var d = circle.c - box.c;
			float lx = Vector2.Dot(d, box.u), ly = Vector2.Dot(d, box.v);
			float cx = Mathf.Clamp(lx, -box.hx, box.hx), cy = Mathf.Clamp(ly, -box.hy, box.hy);
			float dx = lx - cx, dy = ly - cy;
			float rr = circle.r - Eps;
			return rr > 0 && dx * dx + dy * dy < rr * rr;
		}

		/// <summary>Distance along the unit direction d at which the ray from o enters the shape; 0 when o is inside; null when missed.</summary>
		public float? Enter(Vector2 o, Vector2 d)
		{
			if (Contains(o)) return 0f;
			if (d.sqrMagnitude == 0f) return null;
			if (circle)
			{
				var oc = o - c;
				float b = Vector2.Dot(d, oc), cc = oc.sqrMagnitude - r * r, disc = b * b - cc;
				if (disc < 0) return null;
				float t = b * -1f - (float)Math.Sqrt(disc);
				return t >= 0 ? t : (float?)null;
			}
			var lo = new[] { Vector2.Dot(o - c, u), Vector2.Dot(o - c, v) };
			var ld = new[] { Vector2.Dot(d, u), Vector2.Dot(d, v) };
			return Slab(lo, ld, new[] { hx, hy });
		}

		public static float? Slab(float[] o, float[] d, float[] h)
		{
			double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
			for (int i = 0; i < o.Length; i++)
			{
				if (Math.Abs(d[i]) < 1e-9) { if (Math.Abs(o[i]) > h[i]) return null; continue; }
				double t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
				if (t1 > t2) (t1, t2) = (t2, t1);
				tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
			}
			if (tmax < Math.Max(tmin, 0)) return null;
			return (float)Math.Max(tmin, 0);
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		internal virtual Shape WorldShape() => default;
		internal Shape Frame()
		{
			var t = transform;
			float a = t.WorldAngle * Mathf.Deg2Rad;
			var u = new Vector2((float)Math.Cos(a), (float)Math.Sin(a));
			return new Shape { c = t.TransformPoint(new Vector3(offset.x, offset.y, 0)), u = u, v = new Vector2(-u.y, u.x) };
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override Shape WorldShape()
		{
			var s = Frame(); var ls = transform.lossyScale;
			s.hx = Math.Abs(size.x * ls.x) / 2; s.hy = Math.Abs(size.y * ls.y) / 2;
			return s;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Shape WorldShape()
		{
			var s = Frame(); var ls = transform.lossyScale;
			s.circle = true; s.r = radius * Math.Max(Math.Abs(ls.x), Math.Abs(ls.y));
			return s;
		}
	}

	public class Collider : Behaviour
	{
		public bool isTrigger;
		internal virtual Shape WorldShape() => default;
	}

	/// <summary>A box rotated only about z.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;
		internal override Shape WorldShape()
		{
			var t = transform; var ls = t.lossyScale;
			float a = t.WorldAngle * Mathf.Deg2Rad;
			var u = new Vector2((float)Math.Cos(a), (float)Math.Sin(a));
			var c = t.TransformPoint(center);
			return new Shape
			{
				c = c, z = c.z, u = u, v = new Vector2(-u.y, u.x),
				hx = Math.Abs(size.x * ls.x) / 2, hy = Math.Abs(size.y * ls.y) / 2, hz = Math.Abs(size.z * ls.z) / 2
			};
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public float distance;
		public Transform transform => collider != null ? collider.transform : null;
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		/// <summary>The nearest enabled collider on an active object and a layer in layerMask along the ray; one containing the origin counts at distance 0; a zero direction asks only what contains the origin. collider is null when none.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var d = direction.normalized;
			var hit = new RaycastHit2D();
			float best = float.PositiveInfinity;
			foreach (var c in PhysicsWorld.Live<Collider2D>())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				var t = c.WorldShape().Enter(origin, d);
				if (t.HasValue && t.Value <= distance && t.Value < best)
				{
					best = t.Value;
					hit = new RaycastHit2D { collider = c, distance = t.Value, point = origin + d * t.Value };
				}
			}
			return hit;
		}
	}

	/// <summary>Only named by the game (OnCollisionExit); solid contacts send no events here.</summary>
	public class Collision
	{
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) => origin + direction * distance;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform => collider != null ? collider.transform : null;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		/// <summary>The nearest 3D collider the ray enters within maxDistance; as in Unity, colliders containing the origin are not hit.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			float best = float.PositiveInfinity;
			var d = ray.direction;
			if (d.sqrMagnitude == 0f) return false;
			foreach (var c in PhysicsWorld.Live<Collider>())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				var s = c.WorldShape();
				var o = ray.origin - new Vector3(s.c.x, s.c.y, s.z);
				var lo = new[] { Vector2.Dot(o, s.u), Vector2.Dot(o, s.v), o.z };
				if (Math.Abs(lo[0]) <= s.hx && Math.Abs(lo[1]) <= s.hy && Math.Abs(lo[2]) <= s.hz) continue;
				var t = Shape.Slab(lo, new[] { Vector2.Dot(d, s.u), Vector2.Dot(d, s.v), d.z }, new[] { s.hx, s.hy, s.hz });
				if (t.HasValue && t.Value <= maxDistance && t.Value < best)
				{
					best = t.Value;
					hitInfo = new RaycastHit { collider = c, distance = t.Value, point = ray.GetPoint(t.Value) };
				}
			}
			return hitInfo.collider != null;
		}
	}

	/// <summary>Trigger contacts, 2D and 3D, kept from one fixed step to the next.</summary>
	internal static class PhysicsWorld
	{
		static List<(Behaviour a, Behaviour b)> contacts2D = new List<(Behaviour, Behaviour)>(), contacts3D = new List<(Behaviour, Behaviour)>();

		internal static void Clear() { contacts2D.Clear(); contacts3D.Clear(); }

		internal static bool Valid(Behaviour c) => !c.destroyed && c.enabledFlag && c.go != null && c.go.activeInHierarchy;

		internal static T[] Live<T>() where T : Behaviour => Engine.sceneComponents.OfType<T>().Where(Valid).ToArray();

		internal static void Step()
		{
			var cols2 = Live<Collider2D>();
			var shapes2 = cols2.Select(c => c.WorldShape()).ToArray();
			contacts2D = Events(cols2, i => cols2[i].isTrigger, (i, j) => Shape.Overlap(shapes2[i], shapes2[j]), contacts2D, "2D");
			var cols3 = Live<Collider>();
			var shapes3 = cols3.Select(c => c.WorldShape()).ToArray();
			contacts3D = Events(cols3, i => cols3[i].isTrigger,
				(i, j) => Math.Abs(shapes3[i].z - shapes3[j].z) < shapes3[i].hz + shapes3[j].hz - 1e-4f && Shape.Overlap(shapes3[i], shapes3[j]), contacts3D, "");
		}

		static List<(Behaviour, Behaviour)> Events<T>(T[] cols, Func<int, bool> trigger, Func<int, int, bool> overlap, List<(Behaviour a, Behaviour b)> before, string suffix) where T : Behaviour
		{
			var now = new List<(Behaviour a, Behaviour b)>();
			var triggers = Enumerable.Range(0, cols.Length).Where(trigger).ToArray();
			void Test(int i, int j)
			{
				var ta = cols[i].transform; var tb = cols[j].transform;
				if (ta.IsChildOf(tb) || tb.IsChildOf(ta)) return;
				if (overlap(i, j)) now.Add((cols[i], cols[j]));
			}
			for (int i = 0; i < cols.Length; i++)
				if (trigger(i)) { for (int j = i + 1; j < cols.Length; j++) Test(i, j); }
				else foreach (int j in triggers) if (j > i) Test(i, j);
			var beforeSet = new HashSet<(Behaviour, Behaviour)>(before);
			var nowSet = new HashSet<(Behaviour, Behaviour)>(now);
			foreach (var (a, b) in now)
			{
				string msg = beforeSet.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
				Dispatch(a, msg + suffix, b);
				Dispatch(b, msg + suffix, a);
			}
			foreach (var (a, b) in before)
				if (!nowSet.Contains((a, b)))
				{
					Dispatch(a, "OnTriggerExit" + suffix, b);
					Dispatch(b, "OnTriggerExit" + suffix, a);
				}
			return now;
		}

		// As in Unity, trigger messages reach disabled behaviours too (on active objects).
		static void Dispatch(Behaviour receiver, string message, Behaviour other)
		{
			var go = receiver.go;
			if (receiver.destroyed || go == null || !go.activeInHierarchy) return;
			foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
				if (!mb.destroyed && mb.awoken) Engine.Send(mb, message, other, true);
		}
	}
}
