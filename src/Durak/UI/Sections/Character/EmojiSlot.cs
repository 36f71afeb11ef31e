using LanteTra.UI;
using UnityEngine;

namespace Durak.UI.Sections.Character
{
	/// <summary>
	/// One emoji icon of a collection row; an emoji the player does not own is dimmed.
	/// </summary>
	public class EmojiSlot : TexturedRect
	{
		public EmojiSlot()
		{
			SetName("EmojiSlot");
			Style("width:0.09sh;height:0.09sh;");
		}

		public void SetImage(int emojiId, bool owned = true)
		{
			SetSprite(Atlas.Get("emodji_icons")[emojiId.ToString()]);
			SetColor(owned ? Color.white : new Color(0.35f, 0.35f, 0.35f, 0.6f));
		}
	}
}
