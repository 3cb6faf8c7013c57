/*
 * Handles a click on one cone choice. It activates the matching entry in cc.cones, stores that
 * index in cc.coneStyle, hides this choice and the cone prompt, and fires the stand and camera
 * animation triggers.
 */
using MiniGames.CottonCandy;
using UnityEngine;

public class Cones : MonoBehaviour {

	public ConeType myConeType;
	public CottonCandy_GM cc;

	void OnMouseDown()
	{
		// A click counts only when the UI camera's hovered object is its fall-through object, so
		// UI lying over the cone takes the click instead.
		var blockClicksUI = (UICamera.hoveredObject != UICamera.fallThrough);
		if (blockClicksUI) { return; }

		CottonCandyAudio.PlayConeSelect();

		switch (myConeType){

		case ConeType.Plain:
			cc.cones[0].SetActive(true);
			cc.coneStyle = 0;
			break;
		case ConeType.RedStripe:
			cc.cones[1].SetActive(true);
			cc.coneStyle = 1;
			break;
		case ConeType.Lightning:
			cc.cones[2].SetActive(true);
			cc.coneStyle = 2;
			break;
		case ConeType.Heart:
			cc.cones[3].SetActive(true);
			cc.coneStyle = 3;
			break;
		case ConeType.Star:
			cc.cones[4].SetActive(true);
			cc.coneStyle = 4;
			break;
		case ConeType.PolkaDot:
			cc.cones[5].SetActive(true);
			cc.coneStyle = 5;
			break;
		}

		CoreSharedUtils.SetActive(gameObject, false);
		cc.coneText.SetActive(false);

		
		//Trigger for Box Switch Animation
		Animator animator = cc.coneStand.GetComponent<Animator>();
		if(animator != null)
		{
			animator.SetTrigger("BoxSwitch");
		}
		
		//Trigger for Camera Transition
		Animator camAnimator = cc.mainCam.GetComponent<Animator>();
		if(camAnimator != null)
		{
			camAnimator.SetTrigger("CameraTransition");
			camAnimator.ResetTrigger("Reset");
		}	
	}
	
}
