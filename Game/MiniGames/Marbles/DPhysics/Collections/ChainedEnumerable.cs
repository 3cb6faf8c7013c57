/*
 * Yields every item of each given sequence in argument order and skips null sequences. The
 * sequences are read again on each enumeration, so changes to them show up in later passes.
 */
using System.Collections;
using System.Collections.Generic;

namespace MiniGames.Marbles.DPhysics.Collections
{
	public class ChainedEnumerable<T> : IEnumerable<T>
	{
		public ChainedEnumerable(params IEnumerable<T>[] enumerators)
	    {
	        this.enumerators = new List<IEnumerable<T>>();
			
	        foreach (IEnumerable<T> enumerator in enumerators)
	        {
	            if (enumerator != null)
	                this.enumerators.Add(enumerator);
	        }
	    }
		
		public IEnumerator<T> GetEnumerator()
		{
			foreach (var enumerator in this.enumerators)
			{
				foreach(T item in enumerator)
					yield return item;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private List<IEnumerable<T>> enumerators;
	}
}
