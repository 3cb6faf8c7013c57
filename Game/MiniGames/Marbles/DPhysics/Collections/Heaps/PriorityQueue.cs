using System;
using System.Collections.Generic;

namespace MiniGames.Marbles.DPhysics.Collections.Heaps
{
	/// <summary>
	/// This is a binary min-heap in a list, where the children of i sit at 2i+1 and 2i+2, and a map
	/// records each element's position for Update.
	/// </summary>
	public class PriorityQueue<T>
	{
		protected List<T> innerList ;
		private Dictionary<T,int> indexMap ;
		private IComparer<T> comparer ;

		public PriorityQueue()
		{
			this.innerList = new List<T>();
			this.indexMap = new Dictionary<T,int>();
			
			// Comparer.Default needs T to be IComparable, otherwise the constructor throws.
			if (typeof(IComparable).IsAssignableFrom(typeof(T)) == true)
			{
				this.comparer = Comparer<T>.Default;
			}
			else
			{
				throw new ArgumentException("Value Typte T must implement IComparable, or an IComparer<T> must be supplied");
			}
		}

		public PriorityQueue(IComparer<T> comparer)
		{
			this.innerList = new List<T>();
			this.indexMap = new Dictionary<T,int>();
			this.comparer = comparer;
		}

		/// <summary>
		/// The heap's own list is returned, so changing it breaks heap order and the index map.
		/// </summary>
		public List<T> getInnerList()
		{
			return this.innerList;
		}
		
		public virtual void Push(T entry)
		{
			int childIndex = innerList.Count;
			innerList.Add(entry);
			// The position is recorded before sifting up, because SwitchElements keeps it current
			// as elements move.
			setIndex(entry,childIndex);
			
			while (childIndex != 0)
			{
				// The parent index is (childIndex-1)/2; for example, 5 and 6 both have parent 2.
				int parentIndex = (childIndex - 1) / 2;
				if (Compare(childIndex,parentIndex) >= 0) break;
				SwitchElements(childIndex,parentIndex);
				childIndex = parentIndex;
			}
		}

		public virtual T Pop()
		{
			if(innerList.Count == 0)
			{
				// An empty queue returns default(T) rather than throwing, which can't be told
				// apart from a stored default value.
				return default(T);
			}
			T result = innerList[0];
			// The last element fills the root and is then sifted down; with one element it
			// replaces itself and is removed.
			innerList[0] = innerList[innerList.Count-1];
			setIndex(innerList[0],0);
			innerList.RemoveAt(innerList.Count - 1);
			clearIndex(result);

			int parent = 0;
			while (true)
			{
				int leftChild = 2*parent+1;
				int rightChild = 2*parent+2;

				int swap;
				// Swapping with the smaller child keeps the parent no larger than either child.
				if (innerList.Count > leftChild && Compare(parent,leftChild) > 0)
				{
					if (innerList.Count > rightChild && Compare(leftChild,rightChild) > 0)
					{
						swap = rightChild;
					}
					else
					{
						swap = leftChild;
					}
				}
				else if (innerList.Count > rightChild && Compare(parent,rightChild) > 0)
				{
					swap = rightChild;
				}
				else break;

				SwitchElements(swap,parent);
				parent = swap;
			}
			return result;
		}

		/// <summary>
		/// Call this after an element's priority changes; elements not in the queue are ignored.
		/// </summary>
		public void Update(T entry)
		{
			int index = getIndex(entry);
			if( index >= 0 ) {
				Update(index);
			}
		}		
		
		/// <summary>
		/// Updates the specified entry. The entry needs to already be in the queue
		/// </summary>
		private void Update(int index)
		{

			int newIndex = this.heapUp(index);

			// An element that did not move up may need to move down.
			if(newIndex == index) { // the node did not move up, so it might need to move down past the nodes after it
				this.heapDown(newIndex);
			}
		}
		
		private int heapUp(int childIndex) {
			while(true) {
				
				// we are at the top
				if(childIndex == 0) {
					break;
				}
				
				int parentIndex = (childIndex - 1) / 2;
				
				if(Compare(childIndex,parentIndex) < 0) {
					// we have higher priority than our parent node and need to move up the heap
					SwitchElements(childIndex, parentIndex);
					childIndex = parentIndex;
					
				} else {
					break;
				}
				
			}
			
			return childIndex;
		}
		
		private int heapDown(int parentIndex) {
			
			while(true) {
				// check where are are in the tree
				int leftChild 	= 2 * parentIndex+1;	
				int rightChild	= 2 * parentIndex+2;
				int childToChange;
				
				if(this.innerList.Count > leftChild && Compare(parentIndex,leftChild) > 0) { // we are somewhere above the bottom and have an left Child
					if(this.innerList.Count > rightChild && Compare(leftChild,rightChild) > 0) {// we also have a right child and the right child has higher presidence than the left
						childToChange = rightChild;
					} else {
						childToChange = leftChild;
					}
				} else if(this.innerList.Count > rightChild && Compare(parentIndex,rightChild) > 0) {
					childToChange = rightChild;
				} else {
					break;
				}
				
				this.SwitchElements(childToChange, parentIndex);
				parentIndex = childToChange;
			}
			
			return parentIndex;
		}

		public T Peek()
		{
			if (innerList.Count > 0)
			{
				return innerList[0];
			}
			return default(T);
		}

		public bool Contains(T entry)
		{
			// A non-negative stored index means the element is present.
			return (getIndex(entry) != -1);
		}

		public void Clear()
		{
			innerList.Clear();
			indexMap.Clear();
		}
		
		#region Accessors
		public int Count
		{
			get
			{
				return innerList.Count;
			}
		}
		#endregion Accessors

		/// <summary>
		/// Both moved elements get their new positions so lookups stay correct.
		/// </summary>
		private void SwitchElements(int i, int j)
		{
			T h = innerList[i];
			innerList[i] = innerList[j];
			innerList[j] = h;

			
			setIndex(innerList[i],i);
			setIndex(innerList[j],j);
		}

		protected virtual void setIndex(T entry, int index)
		{
			// Duplicate entries share one map key, so only the last position is kept.
			indexMap[entry] = index;
		}

		protected virtual int getIndex(T entry)
		{
			int index;
			bool isInDict = indexMap.TryGetValue(entry,out index);

			if(isInDict)
			{
				return index;
			}

			return -1;
		}

		protected virtual void clearIndex(T entry)
		{
			
			indexMap.Remove(entry);
		}


		/// <summary>
		/// Compares the T(based off the position in the innerList) to make sure that the child is smaller in the generic defintion of our heap(Either  min or max heap)
		/// </summary>
		protected virtual int Compare(int i, int j)
		{
			return this.comparer.Compare(innerList[i],innerList[j]);
		}




	}
}
