// Stand-in for the outside skCommon library's ForceTrigger component (not the library itself).
// The program only finds it on a level obstacle and switches its object on and off
// (MiniGames/PhantomBlastSteamAlternator.cs); it calls no member of its own.
using UnityEngine;

namespace skCommon
{
	public class ForceTrigger : MonoBehaviour
	{
	}
}
