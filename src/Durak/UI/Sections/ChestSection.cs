using LanteTra.Net.Request;
using Durak.Progress;
using UnityEngine;

namespace Durak.UI.Sections
{
	/// <summary>
	/// The chests page: the four chest offers. A tap buys and opens the chest on the server
	/// (player.openChest) and plays the opening with the prizes of the reply.
	/// </summary>
	public class ChestSection : Section
	{
		bool requestInFlight;

		public ChestSection()
		{
			CreateTitle("bottommenu.chests", 0.11f);
			for (int i = 0; i < 4; i++)
				new ChestOffer((ChestOffer.typeChest)i, Open)
					.Style("center:" + (i % 2 == 0 ? -0.13f : 0.13f) + "sh;top:" + (0.2f + (i / 2) * 0.3f) + "sh;")
					.AppendTo(this);
		}

		void Open(ChestOffer offer)
		{
			if (requestInFlight)
				return;
			requestInFlight = true;
			ChestOffer.typeChest type = offer.type;
			Api.Execute("player.openChest", (ApiResponse res) =>
			{
				requestInFlight = false;
				if (res == null)
					return;
				switch ((ApiErrorCodes)res.responceState)
				{
					case ApiErrorCodes.ok:
						// The reply carries the gold and crystals left after the prizes are credited.
						PlayerState.Apply(res.json);
						new ChestOpening(res.json, type);
						break;
					case ApiErrorCodes.account_NotEnoughtMoney:
						new NotGoldWindow().AppendToRoot();
						break;
					case ApiErrorCodes.account_NotEnoughtGold:
						new NotCrystallWindow().AppendToRoot();
						break;
					default:
						Debug.Log("player.openChest => " + (ApiErrorCodes)res.responceState);
						break;
				}
			}, new QueryParam("type", type.ToString()));
		}
	}
}
