using UnityEngine;

namespace Durak.Table
{
	/// <summary>
	/// One animated change of the table, run by Table's queue one at a time. A routine may also be
	/// started early as a prediction (the player's own move) and is then started a second time
	/// when it reaches the head of the queue; that second start does no work again, it only ends
	/// the prediction so the routine carries on from the queue.
	/// </summary>
	public abstract class TableRoutine
	{
		public bool started;
		public bool complited;
		public bool prediction;

		protected Table table;
		protected float time;

		public void Start(Table table, bool prediction)
		{
			if (started)
			{
				this.prediction = false;
				return;
			}
			this.table = table;
			// A prediction that cannot be shown yet is dropped and runs in turn from the queue.
			if (prediction && !CanPredict())
				return;
			started = true;
			this.prediction = prediction;
			Begin();
		}

		public void Update()
		{
			if (!started || complited)
				return;
			time += Time.deltaTime;
			if (Step())
			{
				complited = true;
				prediction = false;
			}
		}

		protected virtual bool CanPredict()
		{
			return true;
		}

		/// <summary>
		/// Makes the change to the table's lists; the animation follows in Step.
		/// </summary>
		protected abstract void Begin();

		/// <summary>
		/// Moves the cards for the time passed since Begin; true when the routine is done.
		/// </summary>
		protected abstract bool Step();

		/// <summary>
		/// Where a hand card of this seat rests now.
		/// </summary>
		protected CardTransform HandTransform(int seat, int index)
		{
			if (seat == table.currentPlayerIndex)
				return table.GetCurrentPlayerCardTransform(index);
			return table.GetPlayerCardTransform(seat, index);
		}

		/// <summary>
		/// Puts a card the fraction k (clamped to 1) of the way from a start pose to a target.
		/// </summary>
		protected static void Move(Card card, CardTransform from, CardTransform to, float k)
		{
			if (k > 1f)
				k = 1f;
			card.position = from.position + (to.position - from.position) * k;
			card.rotation = Quaternion.Slerp(from.rotation, to.rotation, k);
		}

		/// <summary>
		/// Turns a card from a start rotation to a target over duration seconds since Begin; true
		/// once the time is up (Slerp clamps the fraction).
		/// </summary>
		protected bool Turn(Card card, Quaternion from, Quaternion to, float duration)
		{
			card.rotation = Quaternion.Slerp(from, to, time / duration);
			return time >= duration;
		}
	}
}
