/*
 * Marks trigger objects that activate an enemy on contact.
 */
using UnityEngine;

namespace MiniGames.PhantomPhrenzy
{
	public class EnemyActivator : MonoBehaviour
	{
		
	}
}
