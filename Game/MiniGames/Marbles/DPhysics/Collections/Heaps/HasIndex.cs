/*
 * Interface exposing a settable integer Index on implementing objects.
 */
using System;

namespace MiniGames.Marbles.DPhysics.Collections.Heaps
{
	public interface HasIndex
	{
		int Index { get; set; }
	}
}
