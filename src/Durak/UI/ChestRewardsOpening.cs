using LanteTra.UI;

namespace Durak.UI
{
	/// <summary>
	/// The slide that reveals one prize: a glow of the prize's rank behind its icon.
	/// </summary>
	public class ChestRewardsOpening : TexturedRect
	{
		public ChestRewardsOpening(ChestReward reward)
		{
			SetName("ChestRewardsOpening");
			SetSprite(Atlas.Get("chest_rewards")["reward_" + reward.type + "_back"]);
			Style("width:0.4sh;height:0.4sh;center:0sh;middle:0sh;z-index:10;");
			reward.GetTexturedRect().Style("center:0sh;middle:0sh;").AppendTo(this);
		}
	}
}
