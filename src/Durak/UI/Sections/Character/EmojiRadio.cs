/*
 * One row for a five-emoji collection: a panel background, a radio marker, five slots and a
 * localized title. The collection comes from the first id in the list, and each slot shows its
 * emoji as owned or not. The row stays locked unless all five are owned. Tapping an unlocked row
 * sets it as manager.Active, and the manager's updateSlots event makes each row repaint as active
 * or passive.
 */
using System.Collections.Generic;
using LanteTra.UI;
using LanteTra.UI.Font;
using LanteTra.UI.Sections;
using Durak.Progress;
using Durak.UI.Windows;
using UnityEngine;
using Atlas = LanteTra.UI.Atlas;
using Label = LanteTra.UI.Label;
using Event = LanteTra.UI.Event;

namespace Durak.UI.Sections.Character
{
	public class EmojiRadio : StretchHorizontal
	{
		private Atlas phaseAltas;
		
		private TexturedRect radio;
		private EmojiSlotManager manager;
		
		private EmojiSlot[] slots;
		
		private bool locked = true;
		public EmojiRadio(int[] list) : base(new Unit(0.0172413f, SUnit.screenHeight))
		{
			phaseAltas = Atlas.Get("phrase_section");
			Style("width:0.562218sh;height:0.175412sh;position:top;top:0px;center:0px;");
			SetSprite(phaseAltas["emoji.passive"], new Unit(23f, SUnit.pixel));
			SetName("EmojiRadio");

			radio = new TexturedRect()
				.Style("width:0.026986sh;height:0.026986sh;top:0.021739sh;left:0.021739sh;").AppendTo(this) as TexturedRect;
			radio.SetSprite(phaseAltas["emoji.radio.passive"],SpriteSetMode.textureAndSize,0,0);

			slots = new[] {
				new EmojiSlot().Style("bottom:0.014sh;center:-0.215sh;").AppendTo(this) as EmojiSlot, 
				new EmojiSlot().Style("bottom:0.014sh;center:-0.1075sh;").AppendTo(this) as EmojiSlot, 
				new EmojiSlot().Style("bottom:0.014sh;center:0sh;").AppendTo(this) as EmojiSlot, 
				new EmojiSlot().Style("bottom:0.014sh;center:0.1075sh;").AppendTo(this) as EmojiSlot,
				new EmojiSlot().Style("bottom:0.014sh;center: 0.215sh;").AppendTo(this) as EmojiSlot
			};

			// Ids 1 to 5 form collection 1, 6 to 10 collection 2, and so on. For example,
			// list[0]=7 gives (6)/5+1 = 2, so the slots show ids 6 to 10. The list must have at
			// least one entry, and ids outside this range are not shown.
			int index = (list[0]-1)/5 + 1;
			bool owned;
			int ownedCount = 0;
			// i is the slot from 0 to 4, and j is the emoji id shown in it.
			for (int i = 0, j = 5*(index-1)+1; j < 5*index + 1; i++, j++)
			{
				owned = false;
				for (int k = 0; k < list.Length; k++)
				{
					// The break counts each id once, so duplicate ids in the list cannot push
					// ownedCount to 5.
					if (list[k] == j)
					{
						slots[i].SetImage(j);
						ownedCount++;
						owned = true;
						break;
					}
				}

				if (!owned) slots[i].SetImage(j, false);
			}
			
			if(ownedCount==5) this.locked = false;
			
			Label collectionLabel;
			LanteTra.UI.Font.Font font = LanteTra.UI.Font.Font.Get("BlocExtCondC");
			
			collectionLabel = new Label(font, new Unit(0.028f, SUnit.screenHeight), TextAlign.left, TextVAlign.middle)
				.Style("width:0.5sh;left:0.059sh;top:0.02sh;color:#e2e2ff;").AppendTo(this).SetName("phraseLabel") as Label;

			collectionLabel.SetLocalization("emodji.collection."+index);

			onTap += OnTap;
		}

		/// <summary>
		/// A null manager is ignored. Activate assigns through manager, so an unlocked row needs a
		/// manager set before it is tapped.
		/// </summary>
		public void SetManager(EmojiSlotManager emojiSlotManager)
		{
			if (emojiSlotManager != null)
			{
				manager = emojiSlotManager;
				manager.updateSlots += UpdateSlots;
			}
		}

		private void UpdateSlots()
		{
			// Each row compares itself with the manager's Active row, so one event repaints the
			// whole group.
			bool active = (manager.Active == this);

			SetSprite(active ? phaseAltas["emoji.active"] : phaseAltas["emoji.passive"],new Unit(23f,SUnit.pixel));
			radio.SetSprite(active?phaseAltas["emoji.radio.active"]:phaseAltas["emoji.radio.passive"],SpriteSetMode.textureAndSize,0,0);
		}

		private void OnTap(Element pSender, Event pEvent)
		{
			Activate();
		}

		public void Activate()
		{
			if (locked)
			{
				MessageWindow messageBox = new MessageWindow("message.emoji.blockedcollection.title","message.emoji.blockedcollection.message", true);
				messageBox.CreateButton ("button.ok",delegate {
					messageBox.Close();
				},ButtonStyle.window_blue);

				return;
			}
			
			this.manager.Active = this;
		}

		/// <summary>
		/// Unsubscribes so the manager stops calling back into a removed row.
		/// </summary>
		public override void Remove()
		{
			onTap -= OnTap;
			if (manager != null) manager.updateSlots -= UpdateSlots;
			base.Remove();
		}
	}
}
