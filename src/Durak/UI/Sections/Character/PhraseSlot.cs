using System;
using Durak.Collections.Phrases;
using Durak.Progress;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;

namespace Durak.UI.Sections.Character
{
	/// <summary>
	/// One of the six quick-chat plates of the phrases tab, showing the phrase at
	/// PlayerState.activePhrases[index]. SlotManager places it and sets its width.
	/// </summary>
	public class PhraseSlot : TexturedRect
	{
		public readonly int index;
		readonly Atlas atlas;
		readonly Label label;

		public PhraseSlot(int index, Action<PhraseSlot> onTap)
		{
			this.index = index;
			atlas = Atlas.Get("phrase_section");
			SetName("PhraseSlot " + index);
			SetSprite(atlas["phrase.slot.passive"]);
			Style("height:0.08sh;");
			label = new Label(LanteTra.UI.Font.Font.Get("BlocExtCondC"), new Unit(0.024f, SUnit.screenHeight), TextAlign.center, TextVAlign.middle)
				.Style("width:100%;center:0sh;middle:0sh;color:#79577e;")
				.AppendTo(this).SetName("phraseLabel") as Label;
			label.SetLineHeight(0.85f);
			SetPhraseID(PlayerState.activePhrases[index]);
			OnTap((s, e) => onTap(this));
		}

		public void SetPhraseID(int id)
		{
			label.SetLocalization(PhraseCollection.GetPhrase(id).localID);
		}

		/// <summary>
		/// The slot picked as the target of the next phrase.
		/// </summary>
		public void Select()
		{
			SetSprite(atlas["phrase.slot.active"]);
		}

		public void Deselect()
		{
			SetSprite(atlas["phrase.slot.passive"]);
		}

		/// <summary>
		/// Lit while a phrase is held, to show where it can be dropped.
		/// </summary>
		public void Activate()
		{
			SetColor(new Color(0.75f, 1f, 0.75f));
		}

		public void Deactivate()
		{
			SetColor(Color.white);
		}
	}
}
