using System;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;

namespace Durak.UI
{
	/// <summary>
	/// A chest on offer on the chests page: its picture, name and price. A tap asks to open it.
	/// </summary>
	public class ChestOffer : TexturedRect
	{
		public enum typeChest
		{
			luckychest,
			bombardier,
			beautiful,
			dayOffer
		}

		/// <summary>
		/// Price of each chest type in gold (luckychest) or crystals (the others), as the server
		/// charges it for player.openChest.
		/// </summary>
		static readonly int[] prices = { 100, 10, 30, 50 };

		public readonly typeChest type;

		public ChestOffer(typeChest type, Action<ChestOffer> onTap)
		{
			this.type = type;
			Atlas atlas = Atlas.Get("chestSection");
			SetName("ChestOffer " + type);
			SetSprite(atlas["offer_back"], SpriteSetMode.textureAndSize);
			new TexturedRect().SetSprite(atlas["chest_" + type], SpriteSetMode.textureAndSize)
				.Style("center:0sh;top:0.02sh;")
				.AppendTo(this);
			new Label(new Unit(0.026f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetLocalization("chest." + type)
				.Style("width:100%;center:0sh;top:0.17sh;color:#fcfcfc;")
				.AppendTo(this);
			bool forGold = type == typeChest.luckychest;
			Label price = new Label(LanteTra.UI.Font.Font.Get("BlocExtCondC"), new Unit(0.03f, SUnit.screenHeight), TextAlign.right, TextVAlign.top)
				.SetText(prices[(int)type].ToString())
				.Style("width:50%;left:0sh;top:0.21sh;color:#ffffff;")
				.AppendTo(this) as Label;
			price.SDF_Effect_Stroke(new Color(0f, 0f, 0f), 0.2f, 0.3f);
			new TexturedRect().SetSprite(forGold ? Atlas.Get("shop")["gold_image"] : Atlas.Get("mainmenu")["toppanel_crystal"], SpriteSetMode.textureAndSize)
				.Style("left:52%;top:0.21sh;")
				.AppendTo(this);
			OnTap((s, e) => onTap(this));
		}
	}
}
