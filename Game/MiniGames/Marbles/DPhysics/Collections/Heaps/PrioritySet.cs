/*
 * A priority queue that ignores pushes of elements already queued. It tracks membership in an
 * OrderedSet that is kept in step by Push, Pop and Clear.
 */
namespace MiniGames.Marbles.DPhysics.Collections.Heaps
{
	public class PrioritySet<T>:PriorityQueue<T>
	{
		private OrderedSet<T> set = new OrderedSet<T>();

		public PrioritySet():base()
		{
		}

		public PrioritySet(System.Collections.Generic.IComparer<T> comparer):base(comparer)
		{
		}

		public override void Push(T entry)
		{
			if (!set.Contains(entry))
			{
				set.Add(entry);
				base.Push(entry);
			}
		}

		public override T Pop()
		{
			T result = base.Pop();
			set.Remove(result);
			return result;
		}

		/// <summary>
		/// Hides rather than overrides the base Contains, so a call through a PriorityQueue
		/// reference uses the base index lookup instead.
		/// </summary>
		public bool Contains(T entry)
		{
			return set.Contains(entry);
		}

		/// <summary>
		/// This hides the base Clear and empties the set as well.
		/// </summary>
		public new void Clear()
		{
			base.Clear();
			set.Clear();
		}
	}
}
