/*
 * Visual hooks for AnchorButton: hover shrinks the anchor to 90% and Out restores it. Deactivate
 * fades the button to 60% alpha and its title to 80%.
 */
using System;
using LanteTra.UI;
using UnityEngine;

namespace Durak.UI
{
    public class Button : AnchorButton
    {
        public Action callBack;
        public Label title;

		public Button(Action action, ButtonState state) : base(action, state)
		{

		}

        override public void Hover()
		{
			anchor.scale = new Vector2(0.9f, 0.9f);
		}
        override public void Out()
		{
			anchor.scale = new Vector2(1, 1);
		}
        override public void Activate()
		{
			SetColor(new Color(1, 1, 1, 1));

			// title is null until a subclass sets it, as it still is during base construction.
			if (title != null)
				title.SetColor(new Color(1, 1, 1, 1));
		}
        override public void Deactivate()
		{
			SetColor(new Color(1, 1, 1, 0.6f));
			if (title != null)
				title.SetColor(new Color(1, 1, 1, 0.8f));
		}
    }
}
