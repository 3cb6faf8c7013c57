/*
 * Stores each element's heap position on the element itself through HasIndex instead of in the
 * base dictionary, and writes -1 once the element is removed. Contains and Update read that index
 * directly, and ordering uses the elements' CompareTo.
 */
using System;

namespace MiniGames.Marbles.DPhysics.Collections.Heaps
{
	public class HasIndexPriorityQueue<T>: PriorityQueue<T> where T:HasIndex, System.IComparable
	{
		public HasIndexPriorityQueue():base()
		{
		}

		protected override void setIndex(T point, int index)
		{
			point.Index = index;
		}

		protected override int getIndex(T point)
		{
			return point.Index;
		}

		protected override void clearIndex(T point)
		{
			point.Index = -1;
		}

		protected override int Compare(int i, int j)
		{
			return innerList[i].CompareTo(innerList[j]);
		}
	}
}
