/*
 * Non-generic comparer that orders Hashtable items by their "exord" value parsed as an int; items
 * that are not Hashtables sort first, then Hashtables without "exord", then the rest by number.
 */
using System;
using System.Collections;

namespace LanteTra.Net
{
	class EventOrderComparer:IComparer
	{
		public static IComparer comparer;
		static EventOrderComparer()
		{
			comparer = new EventOrderComparer ();
		}
		int IComparer.Compare(object x, object y)
		{
			var ex = x as Hashtable;
			var ey = y as Hashtable;

			if (ex == null && ey == null)
				return 0;
			if (ex == null)
				return -1;
			if (ey == null)
				return 1;

			var vx = ex ["exord"];
			var vy = ey ["exord"];


			if (vx == null && vy == null)
				return 0;
			if (vx == null)
				return -1;
			if (vy == null)
				return 1;
			
			return int.Parse (vx.ToString()).CompareTo (int.Parse (vy.ToString()));
			
		}

	}
}
