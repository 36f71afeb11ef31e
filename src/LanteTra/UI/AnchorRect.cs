namespace LanteTra.UI
{
	public class AnchorRect : TexturedRect
	{
		public TexturedRect anchor;

		public AnchorRect()
		{
			anchor = new TexturedRect()
						.Style("width:0px;height:0px;")
						.SetName("anchor") as TexturedRect;
			// This rect is attached under a zero-sized anchor but laid out against the root, so it
			// follows the anchor's position and not its parent's size.
			base.Style("middle:0sh;center:0sh;")
				.SetOuter(GUI.active.rootNode)
				.AppendTo(anchor);
		}

		/// <summary>
		/// Hides the base AppendTo and Style so callers place and style the anchor and not the
		/// visible rect.
		/// </summary>
		public AnchorRect AppendTo(Element pElem)
		{
			pElem.Append(anchor);
			return this;
		}

		public AnchorRect Style(string newStyle)
		{
			anchor.style = newStyle;
			return this;
		}

		/// <summary>
		/// The anchor goes too, since it was appended to the parent in this rect's place.
		/// </summary>
		public override void Remove()
		{
			base.Remove();
			anchor.Remove();
		}
	}
}
