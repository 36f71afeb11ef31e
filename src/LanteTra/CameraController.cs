using LanteTra.UI;

namespace LanteTra
{
	/// <summary>
	/// Moves an environment's camera; the environment calls Update every frame while enabled.
	/// </summary>
	public abstract class CameraController
	{
		public Camera3D camera;
		public bool enabled;

		public void SetActive(bool active)
		{
			enabled = active;
		}

		public abstract void Update();
	}
}
