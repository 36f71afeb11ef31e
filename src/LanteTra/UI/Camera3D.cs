using UnityEngine;

namespace LanteTra.UI
{
	/// <summary>
	/// A scene camera on its own GameObject. GUI sets its pixelRect to the screen minus the GUI
	/// crops and turns touches into rays through it.
	/// </summary>
	public class Camera3D
	{
		public readonly Camera unityCamera;
		public bool removed;

		public Camera3D(string name)
		{
			unityCamera = new GameObject(name).AddComponent<Camera>();
		}

		/// <summary>
		/// Called by GUI once per frame. The Unity camera follows its pixel rect by itself (the
		/// aspect too), so a plain camera has nothing to do here.
		/// </summary>
		public virtual void Update()
		{
		}

		public void Remove()
		{
			if (removed)
				return;
			removed = true;
			Object.Destroy(unityCamera.gameObject);
		}
	}
}
