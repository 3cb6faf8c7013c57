/*
 * Pairs two sequences element by element with a running index and stops at the end of the shorter
 * one; for example, [a,b,c] and [1,2] give (0,a,1) and (1,b,2).
 */
using System.Collections.Generic;
using System;
using MiniGames.Marbles.DPhysics.Numeric;

namespace MiniGames.Marbles.DPhysics.Collections
{
	public static class EnumerableExtensions
	{
		#region Public
		public static IEnumerable<ZipEntry<T1, T2>> Zip<T1, T2>(
			IEnumerable<T1> collection1, IEnumerable<T2> collection2)
		{
			// Because the method is an iterator, these null checks run only when enumeration
			// begins, not at the call.
			if( collection1 == null ) throw new ArgumentNullException("collection1");
			if( collection2 == null ) throw new ArgumentNullException("collection2");
			var index = 0;
			using( var enumerator1 = collection1.GetEnumerator() )
			using( var enumerator2 = collection2.GetEnumerator() )
			while( enumerator1.MoveNext() && enumerator2.MoveNext() )
			yield return new ZipEntry<T1, T2>(index++, enumerator1.Current, enumerator2.Current);
		}

		#endregion
	}
	
	/// <summary>
	/// Values are set once in the constructor and cannot be changed from outside.
	/// </summary>
	public sealed class ZipEntry<T1, T2>
	{
		public ZipEntry(int index, T1 value1, T2 value2)
		{
			this.Index = index;
			this.Value1 = value1;
			this.Value2 = value2;
		}

		public int Index { get; private set; }

		public T1 Value1 { get; private set; }

		public T2 Value2 { get; private set; }
	}
}
