/*
 * Spawns the helper armadillo model as a child at start, scaled to 0.7 and turned 180 degrees. It
 * hides the model's ball child, assigns the given animator controller and starts it idling. The
 * other methods switch animation states by name.
 */
using UnityEngine;

public class LongShotHelperArmadillo : MonoBehaviour 
{
	public GameObject armadilloAsset;
	public RuntimeAnimatorController armadilloAnimator;
	private GameObject armadilloObj;
	public Animator armadilloAnim;

	void Start () 
	{
		armadilloObj = Instantiate(armadilloAsset, Vector3.zero, Quaternion.identity) as GameObject;
		armadilloObj.transform.parent = transform;
		armadilloObj.transform.localPosition = Vector3.zero;
		armadilloObj.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
		armadilloObj.transform.eulerAngles = new Vector3(0f, 180f, 0f);

		armadilloObj.transform.Find("Armadillo_Ball").gameObject.SetActive(false);
		armadilloObj.GetComponent<Animator>().runtimeAnimatorController = armadilloAnimator;
		armadilloAnim = armadilloObj.GetComponent<Animator>();
		SetIdle();
	}

	public void SetAnimationState(string inStateName)
	{
		// A zero-length cross-fade on layer 0 switches state at once.
		armadilloAnim.CrossFade(inStateName, 0f, 0);
	}

	public void SetIdle()
	{
		SetAnimationState("Helper_Idle");
	}

	public void SetReelForward()
	{
		SetAnimationState("Helper_Push");
	}

	public void SetReelBackward()
	{
		SetAnimationState("Helper_Push");
	}
}
