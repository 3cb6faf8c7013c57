/*
 * Swaps the spinning animated floss for the collectible floss and its collision object, and clears
 * any pending Machine_Spin trigger on the machine centre.
 */
using UnityEngine;

public class FlossSwitcher : MonoBehaviour {

	public MiniGames.CottonCandy.CottonCandy_GM cc;

	void ChangeFloss()
	{
		cc.flossCollision.SetActive(true);
		cc.animatedFloss.SetActive(false);
		cc.floss.SetActive(true);

		Animator machineAnimator = cc.machineCenter.GetComponent<Animator>();
		if (machineAnimator != null)
		{
			machineAnimator.ResetTrigger("Machine_Spin");
		}
	}
}
