// Stand-in for the game server: the console program, `--port N --seed N --action-limit N --bot-delay S --jackpot-odds N --match-delay S`.
using System;
using System.Globalization;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var settings = new ServerSettings();
			for (int i = 0; i < args.Length; i += 2)
			{
				string value = i + 1 < args.Length ? args[i + 1] : "";
				switch (args[i])
				{
				case "--port": settings.Port = int.Parse(value); break;
				case "--seed": settings.Seed = int.Parse(value); break;
				case "--action-limit": settings.ActionLimit = int.Parse(value); break;
				case "--bot-delay": settings.BotDelay = double.Parse(value, CultureInfo.InvariantCulture); break;
				case "--jackpot-odds": settings.JackpotOdds = int.Parse(value); break;
				case "--match-delay": settings.MatchDelay = double.Parse(value, CultureInfo.InvariantCulture); break;
				default:
					Console.Error.WriteLine("usage: GameServer [--port N] [--seed N] [--action-limit N] [--bot-delay S] [--jackpot-odds N] [--match-delay S]");
					return 1;
				}
			}
			var server = new Server(settings);
			server.Start();
			Console.WriteLine("Game server on http://127.0.0.1:" + server.Port + "/");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
