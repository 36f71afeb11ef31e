/*
 * Builds the store page of crystal packs and shows their store prices. The constructor lays out
 * one tappable plate per entry of packCrystals, two per row, each buying product
 * "durak.clystal.pack" plus its 1-based number. It keeps the price labels, which read "-" until
 * ShowPrices writes each price with its currency code.
 */
using Durak.Purshasing;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;
using Font = LanteTra.UI.Font.Font;

namespace Durak.UI.Sections.Shop
{
	/// <summary>
	/// The store page: the six crystal packs of the in-app store in two columns. A tap buys the
	/// pack through PurchasManager; the crystals are credited when the server confirms the receipt.
	/// </summary>
	public class Shop_Section : Section
	{
		/// <summary>
		/// Crystal amounts shown on the packs; the array length sets how many packs and price
		/// labels exist, and index i pairs with product number i + 1.
		/// </summary>
		static readonly int[] packCrystals = { 20, 40, 100, 200, 500, 1500 };
		readonly Label[] priceLabels = new Label[packCrystals.Length];

		public Shop_Section()
		{
			CreateTitle("bottommenu.shop", 0.11f);
			Atlas atlas = Atlas.Get("shop");
			Font font = Font.Get("BlocExtCondC");
			for (int i = 0; i < packCrystals.Length; i++)
			{
				string productId = "durak.clystal.pack" + (i + 1);
				// Even indices go left and odd right; for example, i = 3 gives center 0.13sh and
				// top 0.2 + 1 * 0.2 = 0.4sh.
				TexturedRect pack = new TexturedRect().SetSprite(atlas["pack_back"], SpriteSetMode.textureAndSize)
					.Style("center:" + (i % 2 == 0 ? -0.13f : 0.13f) + "sh;top:" + (0.2f + (i / 2) * 0.2f) + "sh;")
					.SetName(productId)
					.AppendTo(this)
					.OnTap((s, e) => PurchasManager.manager.BuyProductID(productId)) as TexturedRect;
				new TexturedRect().SetSprite(atlas["crystal_pack" + (i + 1)], SpriteSetMode.textureAndSize)
					.Style("center:0sh;top:0.01sh;")
					.AppendTo(pack);
				Label amount = new Label(font, new Unit(0.034f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
					.SetText(packCrystals[i].ToString())
					.Style("width:100%;center:0sh;top:0.1sh;color:#ffffff;")
					.AppendTo(pack).SetName("amount") as Label;
				amount.SDF_Effect_Stroke(new Color(0f, 0f, 0f), 0.2f, 0.3f);
				priceLabels[i] = new Label(font, new Unit(0.028f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
					.SetText("-")
					.Style("width:100%;center:0sh;top:0.14sh;color:#86ce1f;")
					.AppendTo(pack).SetName("price") as Label;
			}
			// Prices are known only once the store has initialized.
			if (PurchasManager.manager.IsInitialized())
				ShowPrices();
			else
				PurchasManager.manager.onInit += ShowPrices;
		}

		void ShowPrices()
		{
			for (int i = 0; i < priceLabels.Length; i++)
			{
				// Rebuilt exactly as in the constructor, so price label i matches the pack it sits
				// on.
				string productId = "durak.clystal.pack" + (i + 1);
				priceLabels[i].SetText(PurchasManager.manager.getProductPrice(productId) + " " + PurchasManager.manager.getProductISOCurrencyCode(productId));
			}
		}
	}
}
