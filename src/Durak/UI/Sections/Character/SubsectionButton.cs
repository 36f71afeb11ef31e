using System;
using LanteTra.UI;

namespace Durak.UI.Sections.Character
{
	/// <summary>
	/// A square tab button of the character page, with the icon of its tab. Character_Section sets
	/// its left edge and width; the height comes from the sprite.
	/// </summary>
	public class SubsectionButton : TexturedRect
	{
		public readonly int partitionIndex;
		readonly Atlas atlas;

		public SubsectionButton(int partitionIndex, Action<SubsectionButton> onTap)
		{
			this.partitionIndex = partitionIndex;
			atlas = Atlas.Get("character");
			SetName("SubsectionButton " + partitionIndex);
			SetSprite(atlas["tab_passive"], SpriteSetMode.textureAndSize);
			Style("bottom:0.16sh;z-index:30;");
			new TexturedRect().SetSprite(atlas["tab_icon_" + partitionIndex], SpriteSetMode.textureAndSize)
				.Style("center:0sh;middle:0sh;")
				.SetName("icon")
				.AppendTo(this);
			OnTap((s, e) => onTap(this));
		}

		// The texture only: the width Character_Section set stays.
		public void Select()
		{
			SetTexture(atlas["tab_active"].texture, atlas["tab_active"].uv);
		}

		public void Unselect()
		{
			SetTexture(atlas["tab_passive"].texture, atlas["tab_passive"].uv);
		}
	}
}
