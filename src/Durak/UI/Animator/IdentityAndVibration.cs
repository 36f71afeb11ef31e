/*
 * Two animator states: Identity does nothing per update, and Vibration wobbles flat rotation along
 * a sine wave scaled by amount.
 */
using LanteTra.UI;
using UnityEngine;

namespace Durak.UI.Animator
{
	public class Identity : AnimatorState
	{
		public Identity() : base()
		{

		}

		public override void Update(float dT)
		{

		}
	}

	public class Vibration : AnimatorState
	{
		private readonly float amount;
		private float progress;
		int lastTimeUpdate = -1;

		public Vibration(float amount=1) : base()
		{
			this.amount = amount;
		}

		public override void Update(float dT)
		{
			// Skips repeat calls in the same frame, so progress advances once per frame.
			if (Time.frameCount == lastTimeUpdate)
				return;
			lastTimeUpdate = Time.frameCount;

			progress += dT * 32;
			flatRotation = Mathf.Sin(progress) * 0.03f * amount;
		}

	}
}
