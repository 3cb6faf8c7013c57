using System;
using System.Collections;

namespace Utils
{
	/// <summary>
	/// A coroutine that ends with a value: the last T it yields becomes Value; an exception in the
	/// routine is kept and thrown again when Value is read.
	/// </summary>
	public class Coroutine<T>
	{
		public UnityEngine.Coroutine coroutine;

		private T _value;
		private Exception _exception;

		public T Value
		{
			get
			{
				if (_exception != null)
				{
					throw _exception;
				}
				return _value;
			}
		}

		public IEnumerator InternalRoutine(IEnumerator inRoutine)
		{
			while (true)
			{
				try
				{
					if (!inRoutine.MoveNext())
					{
						yield break;
					}
				}
				catch (Exception e)
				{
					_exception = e;
					yield break;
				}
				object current = inRoutine.Current;
				if (current is T)
				{
					_value = (T)current;
				}
				else
				{
					yield return current;
				}
			}
		}
	}
}
