// Stand-in for the game server: the launch settings and the prices it works with.
using System;

namespace GameServer
{
	public class ServerSettings
	{
		public int Port = 5123;
		public int Seed = Environment.TickCount;
		// Seconds a player has for a move before the server moves for him.
		public int ActionLimit = 30;
		// Seconds the bot waits after the last move, so that a human can follow it.
		public double BotDelay = 1;
		// Seconds a player waits in the lobby before the bot takes the other seat.
		public double MatchDelay = 5;
		public int StartGold = 1000, StartDiamond = 50, StartEnergy = 5;
		public int MaxEnergy = 5, EnergyCooldown = 600, StartRating = 1000;
		public int Bet = 100, RatingStep = 25;
		// A finished game wins the jackpot for its human player with a chance of one in JackpotOdds.
		public int JackpotOdds = 20;
		// Prices in crystals; phrase collection k costs PhrasePrices[k-1] (the first is everyone's).
		public int UnlimitPrice = 20, RenamePrice = 10, EmojiPrice = 15, EmojiCollections = 4;
		public int[] PhrasePrices = { 0, 20, 40 };
	}
}
