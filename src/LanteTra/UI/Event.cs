using UnityEngine;

namespace LanteTra.UI
{
	public enum EventType
	{
		fingerDown,
		fingerUp,
		fingerMove,
		fingerHover,
		fingerOver,
		fingerOut,
		fingerDragStart,
		tap,
		rebuild,
		textRenderingComplite
	}

	/// <summary>
	/// An element event. GUI reuses one instance for every dispatch, so setting eventType starts
	/// a new dispatch and clears the stop flag left by the previous one.
	/// </summary>
	public class Event : System.EventArgs
	{
		EventType _eventType;
		public Vector2 relCursorPoint;
		public object addParams;
		public Element sourceElement;

		public EventType eventType
		{
			get { return _eventType; }
			set
			{
				_eventType = value;
				propagationStoped = false;
			}
		}

		public bool propagationStoped { get; private set; }

		public FingerTouchState touchState
		{
			get { return addParams as FingerTouchState; }
		}

		/// <summary>
		/// Stops the bubbling to the parents.
		/// </summary>
		public void StopPropagation()
		{
			propagationStoped = true;
		}
	}
}
