using UnityEngine;

namespace Durak.Table
{
	/// <summary>
	/// The suit and card-back textures the table environment loads; the trump marker shows one of
	/// the suits.
	/// </summary>
	public static class CardsTexturesSet
	{
		public static Texture clubs;
		public static Texture diamond;
		public static Texture hearts;
		public static Texture spades;
		public static Texture shirt;
	}
}
