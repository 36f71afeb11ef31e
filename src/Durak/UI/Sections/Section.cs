using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;
using Rect = LanteTra.UI.Rect;

namespace Durak.UI.Sections
{
	/// <summary>
	/// One page of the main-menu slider. MainMenuGUI calls Activate when the page becomes the
	/// current one and sectionIsClosed when the slider leaves it.
	/// </summary>
	public class Section : Rect
	{
		public Section()
		{
			Style("width:100%;height:100%;");
		}

		public virtual string sectionName { get { return string.Empty; } }

		public virtual void Activate()
		{
		}

		public virtual void sectionIsClosed()
		{
		}

		/// <summary>
		/// The page title: a plate from mainmenu_2 with a white stroked label on it.
		/// </summary>
		protected TexturedRect CreateTitle(string localKey, float top)
		{
			TexturedRect title = new TexturedRect().SetSprite(Atlas.Get("mainmenu_2")["pvp_title_back"], SpriteSetMode.textureAndSize)
				.Style("center:0sh;top:" + top + "sh;")
				.SetName("sectionTitle")
				.AppendTo(this) as TexturedRect;
			Label label = new Label(new Unit(0.043f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetLocalization(localKey)
				.Style("center:0sh;top:0.009sh;width:100%;color:#fcfcfc;")
				.AppendTo(title).SetName("sectionTitleLabel") as Label;
			label.SDF_Effect_Stroke(new Color(0f, 0f, 0f), 0.2f, 0.7f);
			return title;
		}
	}
}
