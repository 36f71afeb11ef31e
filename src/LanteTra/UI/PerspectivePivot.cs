/*
 * While enabled, each Update sends the pivot's own position, its rotation, zFactor and scale to
 * the target's perspective. Enable prepares the target once and gives it neutral parameters.
 * Disable stops the updates but leaves the last parameters on the target.
 */
using UnityEngine;

namespace LanteTra.UI
{
	public class PerspectivePivot : Rect 
	{
		Element target;
		public PerspectivePivot(Element target)
		{
			this.target = target;
			pivotRotationFlat = 0;
			pivotZFactor = 1;
			pivotScale = 1;
		}

		protected bool isEnabled;
		public void Enable()
		{
			if(isEnabled)return;
			isEnabled = true;
			target.PrepareToPerspective ();
			target.SetPerspectiveRotation (new PerspectiveParams (Vector2.zero, Vector3.zero, 0, 1));
		}

		public void Disable()
		{
			if(!isEnabled)return;
			isEnabled = false;
		}

		public Vector2 pivotRotation;
		public float pivotRotationFlat;
		public float pivotScale;
		public float pivotZFactor;
		public override void Update ()
		{
			base.Update ();
			if(!isEnabled)return;
			target.SetPerspectiveRotation(new PerspectiveParams(this.v2Position, 
				new Vector3(pivotRotation.x, pivotRotation.y, this.pivotRotationFlat), pivotZFactor, pivotScale));
		}
	}

}
