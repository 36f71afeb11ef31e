using LanteTra.UI;
using Xunit;

namespace Durak.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void Probe() { Isolated.Run(typeof(SettingsTests), nameof(ProbeRun)); }

		static void ProbeRun()
		{
			using (Game game = new Game())
			{
				game.WaitFor(() => game.Find<InputField>() != null);
				var f = game.Find<InputField>();
				string log = "";
				foreach (var pt in new[] { (200f, 485f), (359f, 485f), (500f, 470f) })
				{
					UnityStandIn.Engine.AddTouch(0, new UnityEngine.Vector2(pt.Item1, 1280 - pt.Item2), UnityEngine.TouchPhase.Began, UnityEngine.Vector2.zero);
					game.host.Frame();
					var top = GUI.active.topElement;
					log += pt + " -> " + (top == null ? "null" : top.GetType().Name + " " + top.name + " z" ) + "\n";
					UnityStandIn.Engine.AddTouch(0, new UnityEngine.Vector2(pt.Item1, 1280 - pt.Item2), UnityEngine.TouchPhase.Ended, UnityEngine.Vector2.zero);
					game.host.Frame(); game.host.Frame();
				}
				System.IO.File.WriteAllText("/tmp/settings-probe.txt", log);
			}
		}
	}
}
