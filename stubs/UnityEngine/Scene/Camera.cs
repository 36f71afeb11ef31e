// Part of the stand-in for Unity's engine (headless, no renderer).
namespace UnityEngine
{
	/// <summary>
	/// Projection only (nothing is drawn). Screen points are pixels with the origin at the
	/// bottom-left, as in Unity; the camera looks along its transform's +z.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		Rect? _pixelRect;

		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }

		/// <summary>The full screen unless set.</summary>
		public Rect pixelRect
		{
			get { return _pixelRect ?? new Rect(0f, 0f, Screen.width, Screen.height); }
			set { _pixelRect = value; }
		}

		public float aspect
		{
			get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; }
		}

		// half extents of the view at distance 1 (perspective) or in world units (orthographic)
		Vector2 HalfExtents()
		{
			float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		Vector2 ToNdc(Vector3 screen)
		{
			Rect r = pixelRect;
			return new Vector2((screen.x - r.x) / r.width * 2f - 1f, (screen.y - r.y) / r.height * 2f - 1f);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector2 n = ToNdc(position), e = HalfExtents();
			Transform t = transform;
			Quaternion rot = t.rotation;
			if (orthographic)
				return new Ray(t.position + rot * new Vector3(n.x * e.x, n.y * e.y, nearClipPlane), rot * Vector3.forward);
			Vector3 dir = rot * new Vector3(n.x * e.x, n.y * e.y, 1f);
			return new Ray(t.position + dir * nearClipPlane, dir);
		}

		/// <summary>Screen pixels (bottom-left origin); z is the distance along the view axis.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 c = Quaternion.Inverse(t.rotation) * (position - t.position);
			Vector2 e = HalfExtents();
			float d = orthographic ? 1f : c.z;
			Rect r = pixelRect;
			return new Vector3(r.x + (c.x / (d * e.x) + 1f) * 0.5f * r.width, r.y + (c.y / (d * e.y) + 1f) * 0.5f * r.height, c.z);
		}
	}
}
