/*
 * A fixed-size two-dimensional grid addressed by CALRELIAVector2Int, with X as the first array
 * dimension and Y as the second. Every indexed read or write goes through Contains and throws
 * IndexOutOfRangeException for a position outside the size. Enumeration and Clone both walk the
 * positions produced by iterating Length.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace MiniGames.Marbles.DPhysics.Collections
{
	public class Matrix<T> : IEnumerable<T>, ICloneable
	{
		/// <summary>
		/// Dimension numbers passed to GetLength: 0 reads the X extent and 1 reads the Y extent.
		/// </summary>
		private static int WIDTH_RANK = 0;
		private static int HEIGHT_RANK = 1;
		private T[,] matrix;

		public Matrix(MiniGames.Marbles.DPhysics.Numeric.CALRELIAVector2Int size)
		{
			// Sizes that fail IsPositive are rejected with ArgumentException before any array is
			// allocated.
			if (!size.IsPositive())
			{
				throw new ArgumentException(
					"size must be positive (in both X and Y values)");
			}
			this.matrix = new T[size.X, size.Y];
		}
		
		#region PUBLIC 
		public MiniGames.Marbles.DPhysics.Numeric.CALRELIAVector2Int Length {
			get
			{
				// Built from the array's dimensions on each read rather than stored.
				return new MiniGames.Marbles.DPhysics.Numeric.CALRELIAVector2Int(matrix.GetLength(Matrix<T>.WIDTH_RANK), matrix.GetLength(Matrix<T>.HEIGHT_RANK));
			}
 		}
		
		public T this[MiniGames.Marbles.DPhysics.Numeric.CALRELIAVector2Int index] 
		{
			get
			{
				if (this.Contains(index))
				{
					return this.matrix[index.X, index.Y];
				}
				throw new IndexOutOfRangeException("index " + index + 
					" must be positive and less than " + this.Length);
			}
			set
			{
				if (this.Contains(index))
				{
					this.matrix[index.X, index.Y] = value;
					return;
				}
				throw new IndexOutOfRangeException("index " + index + 
					" must be positive and less than " + this.Length);
			}
		}


		public IEnumerator<T> GetEnumerator()
		{
			foreach (MiniGames.Marbles.DPhysics.Numeric.CALRELIAVector2Int item in this.Length)
			{
				yield return this[item];
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public bool Contains(MiniGames.Marbles.DPhysics.Numeric.CALRELIAVector2Int index)
		{
			// A position counts as inside only if it passes IsPositive and lies within Length
			// under WithinRangeExclusive.
			return (index.IsPositive() && index.WithinRangeExclusive(this.Length));
		}

		public object Clone()
		{
			// Copies element by element into a new matrix of the same size; reference-type
			// elements are shared between the two, not duplicated.
			Matrix<T> matrix = new Matrix<T>(this.Length);
			foreach (MiniGames.Marbles.DPhysics.Numeric.CALRELIAVector2Int point in this.Length)
			{
				matrix[point] = this[point];
			}
			return matrix;
		}
		#endregion	
	}
}
