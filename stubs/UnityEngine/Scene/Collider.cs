// Part of the stand-in for Unity's engine (headless, no renderer).
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			Vector3 point;
			if (!enabled || !gameObject.activeInHierarchy || !Intersect(ray, out distance, out point) || distance > maxDistance)
				return false;
			// Only the point, distance and collider are filled in, whereas a Unity hit also gives
			// the surface normal and other data.
			hitInfo = new RaycastHit { point = point, distance = distance, collider = this };
			return true;
		}

		/// <summary>
		/// Always a miss here, while in Unity every collider shape is tested against the ray.
		/// </summary>
		internal virtual bool Intersect(Ray ray, out float distance, out Vector3 point)
		{
			distance = 0f;
			point = Vector3.zero;
			return false;
		}
	}

	/// <summary>An oriented box: center and size in the local space of its transform (rotation and scale through the parents).</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool Intersect(Ray ray, out float distance, out Vector3 point)
		{
			distance = 0f;
			point = Vector3.zero;
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin);
			Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float tMin = 0f, tMax = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
				if (Mathf.Abs(di) < 1E-9f)
				{
					if (oi < lo || oi > hi)
						return false;
					continue;
				}
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				if (t1 > t2)
				{
					float s = t1;
					t1 = t2;
					t2 = s;
				}
				tMin = Mathf.Max(tMin, t1);
				tMax = Mathf.Min(tMax, t2);
				if (tMin > tMax)
					return false;
			}
			point = t.TransformPoint(o + d * tMin);
			distance = (point - ray.origin).magnitude;
			return true;
		}
	}
}
