using UnityEngine;

namespace LanteTra.UI
{
	/// <summary>
	/// A perspective pose for Element.SetPerspectiveRotation: the pivot point in GUI pixels, the
	/// rotation in degrees (x, y tilt and flat z turn), the depth factor and a scale.
	/// </summary>
	public struct PerspectiveParams
	{
		public Vector2 pivot;
		public Vector3 rotation;
		public float zFactor;
		public float scale;

		public PerspectiveParams(Vector2 pivot, Vector3 rotation, float zFactor, float scale)
		{
			this.pivot = pivot;
			this.rotation = rotation;
			this.zFactor = zFactor;
			this.scale = scale;
		}
	}
}
