using UnityEngine;

namespace LanteTra.UI
{
	/// <summary>
	/// The orthographic GUI camera and the screen size the GUI lays out against. World space of
	/// the GUI is screen pixels: (0,0) is the top-left corner, y grows downward, and a larger z is
	/// nearer the viewer. LanteTra.Application calls UpdateScreen once per frame.
	/// </summary>
	public static class CameraGUI
	{
		const float cameraZ = 100f;
		static Camera camera;

		public static int width { get; private set; }
		public static int height { get; private set; }
		/// <summary>
		/// Bumped on every size change; GUI re-lays out when its copy differs.
		/// </summary>
		public static int version { get; private set; }

		static CameraGUI()
		{
			UpdateScreen();
		}

		/// <summary>
		/// Follows Screen.width/height; returns true when the size changed.
		/// </summary>
		public static bool UpdateScreen()
		{
			if (camera == null)
			{
				GameObject go = new GameObject("CameraGUI");
				camera = go.AddComponent<Camera>();
				camera.orthographic = true;
				camera.nearClipPlane = 0.1f;
				camera.farClipPlane = 1000f;
				camera.depth = 10;
				// Turned half a turn around x, the camera looks along -z with its up along -y, so
				// world y runs down the screen.
				go.transform.rotation = Quaternion.Euler(180f, 0f, 0f);
				Place();
			}
			if (Screen.width == width && Screen.height == height)
				return false;
			width = Screen.width;
			height = Screen.height;
			version++;
			Place();
			return true;
		}

		static void Place()
		{
			camera.orthographicSize = height * 0.5f;
			camera.transform.position = new Vector3(width * 0.5f, height * 0.5f, cameraZ);
		}
	}
}
