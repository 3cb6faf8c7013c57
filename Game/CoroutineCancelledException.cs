/*
 * Exception with a fixed message, for signalling that a coroutine was cancelled.
 */
using System;
using UnityEngine;

public class CoroutineCancelledException : Exception
{
	public CoroutineCancelledException()
		: base("Coroutine was cancelled")
	{
	}
}
