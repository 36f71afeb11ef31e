using UnityEngine;

namespace Durak.Table
{
	/// <summary>
	/// The trump-suit marker beside the deck: a card whose face shows the suit texture the table
	/// environment loaded into CardsTexturesSet.
	/// </summary>
	public class Trump : Card
	{
		public Trump(CardSuit suit) : base(suit, 14)
		{
			Texture texture = CardsTexturesSet.clubs;
			switch (suit)
			{
				case CardSuit.hearts: texture = CardsTexturesSet.hearts; break;
				case CardSuit.diamonds: texture = CardsTexturesSet.diamond; break;
				case CardSuit.spades: texture = CardsTexturesSet.spades; break;
			}
			// The face renderer holds this card's own material copy, so the suit texture
			// replaces the rank atlas on this card only.
			Material face = collider.transform.Find("card").gameObject.GetComponent<MeshRenderer>().material;
			face.mainTexture = texture;
			face.mainTextureOffset = Vector2.zero;
		}
	}
}
