using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;

namespace Durak.UI
{
	/// <summary>
	/// One prize out of a chest, from the server's prize string "gold_N" or "diamond_N". Larger
	/// amounts rank higher.
	/// </summary>
	public class ChestReward
	{
		/// <summary>
		/// Ordered by rank: a higher value is a better prize.
		/// </summary>
		public enum typeReward
		{
			simple,
			epic,
			legend
		}

		public readonly typeReward type;
		readonly string kind;
		readonly int amount;

		ChestReward(string kind, int amount, int epicFrom, int legendFrom)
		{
			this.kind = kind;
			this.amount = amount;
			type = amount >= legendFrom ? typeReward.legend : amount >= epicFrom ? typeReward.epic : typeReward.simple;
		}

		/// <summary>
		/// Null for a string that names no known prize.
		/// </summary>
		public static ChestReward Get(string id)
		{
			string[] parts = id.Split('_');
			int amount;
			if (parts.Length != 2 || !int.TryParse(parts[1], out amount))
				return null;
			if (parts[0] == "gold")
				return new ChestReward("gold", amount, 100, 200);
			if (parts[0] == "diamond")
				return new ChestReward("diamond", amount, 5, 12);
			return null;
		}

		public ChestRewardsOpening GetSlide()
		{
			return new ChestRewardsOpening(this);
		}

		/// <summary>
		/// The prize icon with its amount under it.
		/// </summary>
		public TexturedRect GetTexturedRect()
		{
			TexturedRect icon = new TexturedRect().SetSprite(Atlas.Get("chest_rewards")["reward_" + kind], SpriteSetMode.textureAndSize)
				.SetName("reward_" + kind) as TexturedRect;
			Label label = new Label(LanteTra.UI.Font.Font.Get("BlocExtCondC"), new Unit(0.035f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetText("+" + amount)
				.Style("width:0.2sh;center:0sh;bottom:-0.04sh;color:#ffffff;")
				.AppendTo(icon).SetName("amount") as Label;
			label.SDF_Effect_Stroke(new Color(0f, 0f, 0f), 0.2f, 0.3f);
			return icon;
		}
	}
}
