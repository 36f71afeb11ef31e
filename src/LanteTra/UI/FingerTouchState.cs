using System;
using UnityEngine;

namespace LanteTra.UI
{
	public enum FingerState
	{
		inactive,
		touchBegin,
		touchMoving,
		touchStanding,
		touchEnded
	}

	/// <summary>
	/// One finger's gesture in GUI pixels (top-left origin). GUI keeps one per fingerId and
	/// reuses it, so Ended drops the handlers and the drag flag of the finished gesture.
	/// </summary>
	public class FingerTouchState
	{
		public readonly int fingerId;
		public FingerState state;
		public Vector2 position, startPosition, deltaPosition, dragStartPosition;
		public bool dragStarted;
		public Element topElement;

		public event Action<FingerTouchState> onUpdate;
		public event Action<FingerTouchState> onEnded;

		public FingerTouchState(int fingerId)
		{
			this.fingerId = fingerId;
		}

		/// <summary>
		/// How far the finger went since the drag started; zero before that.
		/// </summary>
		public Vector2 dragOffset
		{
			get { return dragStarted ? position - dragStartPosition : Vector2.zero; }
		}

		/// <summary>
		/// Called every frame while the finger is down.
		/// </summary>
		public void Update()
		{
			if (onUpdate != null)
				onUpdate(this);
		}

		/// <summary>
		/// Tells the gesture's end, then forgets its handlers and drag state.
		/// </summary>
		public void Ended()
		{
			if (onEnded != null)
				onEnded(this);
			onUpdate = null;
			onEnded = null;
			dragStarted = false;
		}
	}
}
