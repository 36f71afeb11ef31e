using UnityEngine;

namespace LanteTra.UI
{
	/// <summary>
	/// Holds the camera at a set pose.
	/// </summary>
	public class CC_FixedCamera : CameraController
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;

		public override void Update()
		{
			if (camera == null || camera.removed)
				return;
			Transform t = camera.unityCamera.transform;
			t.position = position;
			t.rotation = rotation;
		}
	}
}
