using System;

namespace LanteTra
{
	/// <summary>
	/// A link of an environment's routine chain, kept sorted by order (lower first, equal orders in
	/// the order they were appended). The chain's head is a sentinel made with a null action.
	/// </summary>
	public class Routine
	{
		readonly Action action;
		readonly int order;
		Routine next;

		public Routine(Action action, int order)
		{
			this.action = action;
			this.order = order;
		}

		public void Append(Routine routine)
		{
			Routine place = this;
			while (place.next != null && place.next.order <= routine.order)
				place = place.next;
			routine.next = place.next;
			place.next = routine;
		}

		public Routine GetNext()
		{
			return next;
		}

		public virtual void Update()
		{
			if (action != null)
				action();
		}
	}
}
