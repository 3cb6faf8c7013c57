/*
 * Removes floss pieces top, middle, then bottom as the player passes through the trigger, with
 * _topCounter counting trigger exits to gate each step. The top piece reveals the blob object for
 * the current sugarBlob. The middle and bottom pieces play that blob's Grow2 and Grow3 animations,
 * and the bottom piece also raises endSugar. Every player entry disables all of the game manager's
 * box colliders.
 */
using UnityEngine;

public class Floss : MonoBehaviour {

	public GameObject topFloss;
	public GameObject midFloss;
	public GameObject bottomFloss;
	private int _topCounter = 0;
	public MiniGames.CottonCandy.CottonCandy_GM cc;

	void OnTriggerEnter(Collider inCollider)
	{
		if (inCollider.CompareTag("Player"))
		{
			bool playSoundEffect = false;
			if (topFloss.activeSelf == true)
			{
				playSoundEffect = true;
				topFloss.SetActive(false);
				if (cc.sugarBlob == 0)
				{
					cc.sugar.SetActive(true);
				}
				if (cc.sugarBlob == 1)
				{
					cc.sugar2.SetActive(true);
					cc.sugar.SetActive(false);
				}
				if (cc.sugarBlob == 2)
				{
					cc.sugar3.SetActive(true);
					cc.sugar2.SetActive(false);
				}
			}

			// Trace: the first entry removes the top with the counter at 0. After one exit the
			// counter is 1, so the next entry removes the middle. After another exit, 2 removes
			// the bottom.
			if (midFloss.activeSelf == true && _topCounter == 1)
			{
				playSoundEffect = true;
				midFloss.SetActive(false);
				if (cc.sugarBlob == 0)
				{
					cc.sugar.GetComponent<Animator>().SetTrigger("Grow2");
				}
				if (cc.sugarBlob == 1)
				{
					cc.sugar2.GetComponent<Animator>().SetTrigger("Grow2");
				}
				if (cc.sugarBlob == 2)
				{
					cc.sugar3.GetComponent<Animator>().SetTrigger("Grow2");
				}
			}
			if (bottomFloss.activeSelf == true && _topCounter == 2)
			{
				playSoundEffect = true;
				bottomFloss.SetActive(false);
				if (cc.sugarBlob == 0)
				{
					cc.sugar.GetComponent<Animator>().SetTrigger("Grow3");
				}
				if (cc.sugarBlob == 1)
				{
					cc.sugar2.GetComponent<Animator>().SetTrigger("Grow3");
				}
				if (cc.sugarBlob == 2)
				{
					cc.sugar3.GetComponent<Animator>().SetTrigger("Grow3");
				}
				cc.endSugar ++;
			}
			// Once the bottom is gone, the counter returns to 0 within the same entry that removed
			// it.
			if (bottomFloss.activeSelf == false) 
			{
				_topCounter = 0;
			}

			if (playSoundEffect)
			{
				MiniGames.CottonCandy.CottonCandyAudio.PlayCottonGet();
			}
			foreach (BoxCollider col in cc.boxColliders)
			{
			col.enabled = false;
			}
		}
	}

	/// <summary>
	/// Counts every exit, not only the player's.
	/// </summary>
	void OnTriggerExit(Collider inCollider)
	{
		_topCounter ++;
	}

	/// <summary>
	/// Script reset
	/// </summary>
	///
	public void Reset()
	{
		_topCounter = 0;
	}
}
