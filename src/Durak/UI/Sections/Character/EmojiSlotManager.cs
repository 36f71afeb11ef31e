using System;
using System.Collections.Generic;
using Durak.Progress;
using Durak.UI.Windows;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;

namespace Durak.UI.Sections.Character
{
	/// <summary>
	/// Scrolling list of the emoji collections of the emoji tab, one row per collection: an
	/// EmojiRadio for a collection with owned emoji (the player picks the active one among the
	/// complete ones), a plain dimmed row for one with none. A collection not complete shows its
	/// crystal price and is bought with player.buyEmojiCollection.
	/// </summary>
	public class EmojiSlotManager : ScrollingZoneVertical
	{
		public const int collectionCount = 4;
		/// <summary>
		/// Crystals a collection costs on the server.
		/// </summary>
		public const int collectionPrice = 15;
		const float rowStep = 0.18f;

		/// <summary>
		/// By collection index (0-based); null for a collection with no owned emoji.
		/// </summary>
		readonly List<EmojiRadio> radios = new List<EmojiRadio>();
		EmojiRadio active;
		public event Action updateSlots;

		public EmojiSlotManager(int[] owned)
		{
			SetName("EmojiSlotManager");
			Style("top:0.22sh;width:100%;height:0.46sh;");
			for (int k = 1; k <= collectionCount; k++)
			{
				List<int> list = new List<int>();
				foreach (int id in owned)
					if ((id - 1) / 5 + 1 == k)
						list.Add(id);
				Element row;
				if (list.Count > 0)
				{
					EmojiRadio radio = new EmojiRadio(list.ToArray());
					radio.SetManager(this);
					radios.Add(radio);
					row = radio;
				}
				else
				{
					radios.Add(null);
					row = LockedRow(k);
				}
				// Placed by hand rather than stacked (EmojiRadio's position:top), so the rows keep
				// their places while the list scrolls.
				row.Style("position:absolute;top:" + (k - 1) * rowStep + "sh;").AppendTo(this);
				if (list.Count < 5)
				{
					int collection = k;
					new BuyButton(collectionPrice, collection, () => ExpanderManager.Buy("player.buyEmojiCollection", collection))
						.Style("right:0.1sh;top:0.04sh;")
						.AppendTo(row)
						// Clipped by the list, so it scrolls out of sight and reach with its row.
						.SetOuter(this)
						// The row behind would take the tap as a try to pick a locked collection.
						.OnTap((s, e) => e.StopPropagation());
				}
			}
			scrollingZoneSize = collectionCount * rowStep * LanteTra.UI.GUI.active.screenHeight;
		}

		/// <summary>
		/// The collection used at the table. Setting it stores it, 1-based, in
		/// PlayerState.activeEmojiCollection and refreshes the rows.
		/// </summary>
		public EmojiRadio Active
		{
			get { return active; }
			set
			{
				active = value;
				PlayerState.activeEmojiCollection = radios.IndexOf(value) + 1;
				if (updateSlots != null)
					updateSlots();
			}
		}

		/// <summary>
		/// index is 0-based; an index with no row of owned emoji is ignored.
		/// </summary>
		public void ActivateCollection(int index)
		{
			if (index >= 0 && index < radios.Count && radios[index] != null)
				Active = radios[index];
		}

		/// <summary>
		/// A collection of which nothing is owned, drawn like EmojiRadio with every emoji dimmed.
		/// </summary>
		Element LockedRow(int collection)
		{
			StretchHorizontal row = new StretchHorizontal(new Unit(0.0172413f, SUnit.screenHeight))
				.SetSprite(Atlas.Get("phrase_section")["emoji.passive"], new Unit(23f, SUnit.pixel));
			row.Style("width:0.562218sh;height:0.175412sh;center:0px;").SetName("EmojiLocked " + collection);
			for (int i = 0; i < 5; i++)
			{
				EmojiSlot slot = new EmojiSlot().Style("bottom:0.014sh;center:" + (i - 2) * 0.1075f + "sh;").AppendTo(row) as EmojiSlot;
				slot.SetImage(5 * (collection - 1) + i + 1, false);
			}
			new Label(LanteTra.UI.Font.Font.Get("BlocExtCondC"), new Unit(0.028f, SUnit.screenHeight), TextAlign.left, TextVAlign.middle)
				.SetLocalization("emodji.collection." + collection)
				.Style("width:0.5sh;left:0.059sh;top:0.02sh;color:#e2e2ff;")
				.AppendTo(row).SetName("phraseLabel");
			// Locked, as EmojiRadio's own tap on a collection not wholly owned.
			row.OnTap((s, e) =>
			{
				MessageWindow messageBox = new MessageWindow("message.emoji.blockedcollection.title", "message.emoji.blockedcollection.message", true);
				messageBox.CreateButton("button.ok", messageBox.Close, ButtonStyle.window_blue);
			});
			return row;
		}
	}
}
