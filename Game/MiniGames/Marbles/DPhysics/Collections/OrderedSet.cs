using System.Collections;
using System.Collections.Generic;

namespace MiniGames.Marbles.DPhysics.Collections
{
	/// <summary>
	/// A set that enumerates its entries in the order they were added, so the physics steps that
	/// walk it (collision pairs) run the same way on both players' machines.
	/// </summary>
	public class OrderedSet<T> : IEnumerable<T>
	{
		private readonly Dictionary<T, LinkedListNode<T>> _nodes = new Dictionary<T, LinkedListNode<T>>();
		private readonly LinkedList<T> _order = new LinkedList<T>();

		public int Count
		{
			get { return _order.Count; }
		}

		/// <summary>False when the entry was already there.</summary>
		public bool Add(T inEntry)
		{
			if (_nodes.ContainsKey(inEntry))
				return false;
			_nodes.Add(inEntry, _order.AddLast(inEntry));
			return true;
		}

		public bool Remove(T inEntry)
		{
			LinkedListNode<T> node;
			if (!_nodes.TryGetValue(inEntry, out node))
				return false;
			_nodes.Remove(inEntry);
			_order.Remove(node);
			return true;
		}

		public bool Contains(T inEntry)
		{
			return _nodes.ContainsKey(inEntry);
		}

		public void Clear()
		{
			_nodes.Clear();
			_order.Clear();
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _order.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
