/*
 * An empty global-namespace class, separate from the serializable MiniGames.DogJump.DogJumpData.
 */
using UnityEngine;

public class DogJumpData 
{

}
