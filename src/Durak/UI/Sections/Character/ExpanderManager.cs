using Durak.Collections.Phrases;
using Durak.Progress;
using LanteTra.Net.Request;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;

namespace Durak.UI.Sections.Character
{
	/// <summary>
	/// Scrolling list of the phrase collections of the phrases tab, each a header and its phrase
	/// rows. A collection the player lacks (in part) shows its crystal price and is bought with
	/// player.buyPhrase (id: the collection, 1-based). An owned phrase tapped while a slot is
	/// selected goes into that slot; otherwise it is held until a slot is tapped (SlotManager).
	/// </summary>
	public class ExpanderManager : ScrollingZoneVertical
	{
		const float headerHeight = 0.07f;
		const float rowHeight = 0.06f;

		readonly SlotManager topPanel;
		PhraseSlot selectedSlot;
		ExpanderListElement selectedPhrase;

		public ExpanderManager(SlotManager topPanel)
		{
			this.topPanel = topPanel;
			topPanel.SetPhraseManeger(this);
			SetName("ExpanderManager");
			Atlas atlas = Atlas.Get("phrase_section");
			float top = 0;
			for (int c = 0; c < PhraseCollection.collectionCount; c++)
			{
				Phrase[] phrases = PhraseCollection.GetCollection(c);
				bool owned = true;
				foreach (Phrase phrase in phrases)
					owned &= PlayerState.phrases.Contains(phrase.id);
				TexturedRect header = new TexturedRect().SetSprite(atlas["phrase.collection.back"])
					.Style("width:0.54sh;height:" + headerHeight + "sh;center:0sh;top:" + top + "sh;")
					.SetName("Collection " + (c + 1))
					.AppendTo(this) as TexturedRect;
				Label title = new Label(new Unit(0.03f, SUnit.screenHeight), TextAlign.left, TextVAlign.middle)
					.SetLocalization("phrase.collection." + (c + 1))
					.Style("width:100%;left:0.02sh;middle:0sh;color:#fcfcfc;")
					.AppendTo(header) as Label;
				title.SDF_Effect_Stroke(new Color(0f, 0f, 0f), 0.2f, 0.5f);
				if (!owned)
				{
					int collectionId = c + 1;
					new BuyButton(PhraseCollection.prices[c], collectionId, () => Buy("player.buyPhrase", collectionId))
						.Style("right:0.12sh;middle:0sh;")
						.AppendTo(header)
						// The button is an outer element; clipped by the list, it scrolls out of
						// sight and reach with its row.
						.SetOuter(this);
				}
				top += headerHeight;
				foreach (Phrase phrase in phrases)
				{
					new ExpanderListElement(phrase, PlayerState.phrases.Contains(phrase.id), PhraseTap)
						.Style("top:" + top + "sh;")
						.AppendTo(this);
					top += rowHeight;
				}
			}
			scrollingZoneSize = top * LanteTra.UI.GUI.active.screenHeight;
		}

		void PhraseTap(ExpanderListElement phrase)
		{
			if (!phrase.owned)
				return;
			if (selectedSlot != null)
			{
				topPanel.SetPhraseToSlot(selectedSlot, phrase);
				topPanel.DeselectSlot();
				return;
			}
			bool same = phrase == selectedPhrase;
			ClearSelection();
			if (same)
				return;
			selectedPhrase = phrase;
			phrase.Select();
			topPanel.SetSelectedPhrase(phrase);
		}

		public void ClearSelection()
		{
			if (selectedPhrase != null)
				selectedPhrase.Deselect();
			selectedPhrase = null;
			topPanel.SetSelectedPhrase(null);
		}

		public void SetSelectedSlot(PhraseSlot slot)
		{
			selectedSlot = slot;
		}

		/// <summary>
		/// Buys a phrase or emoji collection: the reply's owned items and crystals go to
		/// PlayerState, whose change rebuilds the list (PhrasesSubsection, EmojiSubsection).
		/// </summary>
		internal static void Buy(string command, int collectionId)
		{
			Api.Execute(command, (ApiResponse res) =>
			{
				if (res == null)
					return;
				switch ((ApiErrorCodes)res.responceState)
				{
					case ApiErrorCodes.ok:
						PlayerState.Apply(res.json);
						break;
					case ApiErrorCodes.account_NotEnoughtGold:
						new NotCrystallWindow().AppendToRoot();
						break;
					default:
						Debug.Log(command + " => " + (ApiErrorCodes)res.responceState);
						break;
				}
			}, new QueryParam("id", collectionId));
		}

		/// <summary>
		/// The list is rebuilt on every state change, so a held phrase and a selected slot are let
		/// go first.
		/// </summary>
		public override void Remove()
		{
			ClearSelection();
			topPanel.DeselectSlot();
			base.Remove();
		}
	}
}
