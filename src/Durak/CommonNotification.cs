using UnityEngine;

namespace Durak
{
	/// <summary>
	/// Local notifications: this build schedules none, so there is nothing to register at start.
	/// </summary>
	public static class CommonNotification
	{
		public static void Init()
		{
			Debug.Log("CommonNotification: no local notifications are scheduled");
		}
	}
}
