/*
 * Wraps a copy of a queue in a list so the front item can be read and dropped without changing the
 * queue passed in.
 */
namespace SolneZo.Cloud
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public class QueueHopper<TItem>
	{
		private List<TItem> _queue;

		public QueueHopper(Queue<TItem> queue)
		{
			SetQueue(queue);
		}

		public void SetQueue(Queue<TItem> queue)
		{
			// Copies the items in dequeue order; later changes to the passed queue have no effect
			// here.
			_queue = queue.ToList();
		}

		public TItem PeekFront()
		{
			if (_queue.Count == 0)
				throw new InvalidOperationException("Cannot PeekFront because there is no items!");
			return _queue.ElementAt(0);
		}

		public void DiscardFront()
		{
			// On an empty list, RemoveAt throws ArgumentOutOfRangeException rather than the
			// clearer error PeekFront gives.
			_queue.RemoveAt(0);
		}
	}
}
