/*
 * Turns a UI rect into a tappable button. A finger-down tracks one touch and calls Hover or Out as
 * the finger moves in and out, and a release inside runs the stored action. Setting State fires
 * the matching visual hook, which subclasses override.
 */
using System;
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace Durak.UI
{
	public class AnchorButton : AnchorRect
	{
		protected Action action;
		protected static AudioClip wood_button_big_click = Resources.Load("sound/button_click") as AudioClip;
		protected static AudioClip wood_button_slide = Resources.Load("sound/character.avatar.slide") as AudioClip;



		public enum ButtonState
		{
			active,
			deactive,
			hint
		}

		private ButtonState state;
		private bool fingerBuisy;

		public AnchorButton(Action action, ButtonState state) : base()
		{
			// Runs a visual hook during base construction, before subclass constructor bodies set
			// fields such as title.
			this.State = state;
			OnFingerDown(FingerDown);
			this.action += action;

		}



		public ButtonState State
		{
			get => state;
			set
			{
				state = value;
				switch (value)
				{
					case ButtonState.deactive:
						Deactivate();
						break;
					case ButtonState.active:
						Activate();
						break;
					case ButtonState.hint:
						Hint();
						break;
				}
			}
		}

		void FingerDown(Element sender, LanteTra.UI.Event evnt)
		{
			if (state == ButtonState.deactive)
				return;

			// Only one finger is tracked; other touches are ignored until it ends.
			if (fingerBuisy)
				return;
			fingerBuisy = true;

			FingerTouchState finger = evnt.touchState;
			finger.onUpdate += (t) =>
			{
				if (TestPoint(finger.position))
					Hover();
				else
					Out();
			};
			finger.onEnded += (t) =>
			{
				fingerBuisy = false;
				// The action runs only on release inside the bounds, while Out and TapSound run on
				// every release.
				if (TestPoint(finger.position) && action!=null)
					action.Invoke();
				
				Out();
				TapSound();

			};
		}
		override public void Update()
		{
			base.Update();
		}
		virtual public void Hover()
		{ }
		virtual public void Out()
		{ }
		virtual public void TapSound()
		{ }

		virtual public void Activate()
		{ }

		virtual public void Deactivate()
		{
		}

		virtual public void Hint()
		{
		}
		public override void Remove()
		{
			action -= action;
			base.Remove();
		}
	}
}
