namespace Durak
{
	/// <summary>
	/// The game's start: shares a GameObject with LanteTra.Application (see the note at the top of
	/// src/LanteTra/Application.cs) and pushes the first screen once.
	/// </summary>
	public class GameStart : UnityEngine.MonoBehaviour
	{
		void Start()
		{
			LanteTra.Environment.PushEnvironment(new Durak.Environments.Initialization());
		}
	}
}
