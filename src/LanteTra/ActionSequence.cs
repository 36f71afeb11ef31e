/*
 * Runs a list of actions over time, one after another, driven by the per-frame BeforeUpdate
 * callback that the constructor registers. Each element's delay is the wait after the previous
 * action fired, so delays given as absolute times must first pass through CalculateDeleys. The
 * sequence unregisters itself when it runs past its end (with autoRemove) or on Remove, and the
 * list is dropped then.
 */
using System;
using System.Collections.Generic;

namespace LanteTra
{
	public class ActionSequence :IUpdatableObject
	{
		struct Element : IComparable<Element>
		{
			public float delay;
			public Action action;
			public Element(float d, Action a)
			{
				delay = d;
				action = a;
			}

			public int CompareTo(Element b)
			{
				return delay.CompareTo (b.delay);
			}
		}
		List<Element> list;
		float progress;
		int index;
		bool autoRemove;
		bool removed;
		#region Init
		public ActionSequence(int reservetCapacity = 10, bool autoRemove = true)
		{
			list = new List<Element>(reservetCapacity);
			Application.RegisterUpdatableObject (this);
			this.autoRemove = autoRemove;
		}

		public ActionSequence Add(float delay, Action action)
		{
			list.Add(new Element(delay, action));
			return this;
		}
		public ActionSequence Clear()
		{
			list.Clear ();
			index=0;
			return this;
		}

		/// <summary>
		/// Sorts by delay, then turns absolute times into gaps from the previous time, walking
		/// backwards so each subtraction still sees the earlier absolute value: 1, 3, 4 become 1,
		/// 2, 1.
		/// </summary>
		public ActionSequence CalculateDeleys()
		{
			list.Sort ();
			int cnt = list.Count;
			for(int i = cnt - 1; i>0;i--)
			{
				var curr = list [i];
				curr.delay -= list [i - 1].delay;
				list [i] = curr;
			}
			return this;
		}

		public ActionSequence Reverse()
		{
			list.Reverse ();
			return this;
		}
		#endregion


		/// <summary>
		/// Fires every action not yet run, all at once, then unregisters.
		/// </summary>
		public void Complite()
		{
			if (removed)
				return;
			for(int i = index; i < list.Count; i++)
			{
				list[i].action();
			}
			Remove ();
		}

		#region IUpdatableObject implementation

		public void BeforeUpdate (float deltaTime)
		{
			int cnt = list.Count;
			if (cnt <= index)
			{
				if (autoRemove)
					Remove ();
				return;
			}
			var current = list [index];
			progress += deltaTime;
			// Leftover time carries into the next element, so one long frame can fire several
			// actions: with delays 1 and 2 and a 3.5 step, both fire and 0.5 remains.
			while(current.delay <= progress)
			{
				index++;
				progress -= current.delay;
				current.action();
				if(cnt <= index)
					break;
				current = list[index];
			}
		}

		public void AfterUpdate (float dT)
		{
		}
		public void Remove()
		{
			if (removed)
				return;
			removed = true;
			list.Clear ();
			list = null;
			Application.RemoveUpdatableObject (this);
		}
		#endregion
	}

}
