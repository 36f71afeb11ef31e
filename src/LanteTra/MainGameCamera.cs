using LanteTra.UI;

namespace LanteTra
{
	/// <summary>
	/// The perspective camera of an environment's 3D scene, drawn under the GUI. It renders only
	/// while its environment is active.
	/// </summary>
	public class MainGameCamera : Camera3D
	{
		public MainGameCamera() : base("MainGameCamera")
		{
			unityCamera.orthographic = false;
			unityCamera.fieldOfView = 60f;
			unityCamera.depth = 0;
			unityCamera.enabled = false;
		}

		public void Activate()
		{
			unityCamera.enabled = true;
		}

		public void Deactivate()
		{
			unityCamera.enabled = false;
		}
	}
}
