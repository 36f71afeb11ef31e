using Rect = LanteTra.UI.Rect;

namespace Durak.UI.Sections.Character
{
	/// <summary>
	/// One tab of the character page, filling the page; Character_Section opens the tab whose
	/// button is selected and closes the others.
	/// </summary>
	public class Subsection : Rect
	{
		public Subsection(Character_Section section)
		{
			Style("width:100%;height:100%;");
		}

		public virtual string subsectionName { get { return string.Empty; } }

		public virtual void sectionIsClosed()
		{
		}

		public void Open()
		{
			Show();
		}

		public void Close()
		{
			Hide();
		}
	}
}
