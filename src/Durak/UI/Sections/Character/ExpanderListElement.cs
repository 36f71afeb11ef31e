using System;
using Durak.Collections.Phrases;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;

namespace Durak.UI.Sections.Character
{
	/// <summary>
	/// One phrase row of the phrase list; rawID is the phrase id. Rows of phrases the player does
	/// not own are dimmed.
	/// </summary>
	public class ExpanderListElement : TexturedRect
	{
		public readonly int rawID;
		public readonly bool owned;
		readonly Atlas atlas;

		public ExpanderListElement(Phrase phrase, bool owned, Action<ExpanderListElement> onTap)
		{
			rawID = phrase.id;
			this.owned = owned;
			atlas = Atlas.Get("phrase_section");
			SetName("Phrase " + rawID);
			SetSprite(atlas["phrase.row.passive"]);
			Style("width:0.5sh;height:0.055sh;center:0sh;");
			new Label(LanteTra.UI.Font.Font.Get("BlocExtCondC"), new Unit(0.026f, SUnit.screenHeight), TextAlign.left, TextVAlign.middle)
				.SetLocalization(phrase.localID)
				.Style("width:100%;left:0.03sh;middle:0sh;color:#e2e2ff;")
				.AppendTo(this).SetName("phraseLabel");
			if (!owned)
				SetColor(new Color(1f, 1f, 1f, 0.5f));
			OnTap((s, e) => onTap(this));
		}

		public void Select()
		{
			SetSprite(atlas["phrase.row.active"]);
		}

		public void Deselect()
		{
			SetSprite(atlas["phrase.row.passive"]);
		}
	}
}
