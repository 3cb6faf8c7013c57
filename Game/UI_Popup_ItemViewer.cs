/*
 * Displays a copy of a given item prefab under a spawn parent, along with the item's name, and
 * optionally lets the player spin it. The spawn parent starts hidden in Awake. Setup instantiates
 * the prefab, resets its local transform, moves it onto the parent's layer and toggles Loading
 * around that work.
 */
using UnityEngine;
using FENSANOR.NGUI;
public class UI_Popup_ItemViewer : AJPWWindow 
{
	public UITexture texture2DItem;
	public Transform spawnedItemParent;
	public GameObject groupLoading;
	
	public UILabel labelName;

	public UI_SpinWithMouse spinScript;

	//=============CLASS=============//
	public override void Awake()
	{
		base.Awake();

		SharedUtils.SetActiveUI(spawnedItemParent.gameObject, false);
	}
	
	public void	Setup	(GameObject inGameObject, string inItemName, bool inSpinnable = true)
	{
		Loading(true);

		GameObject itemInstance = SharedUtils.Instance(inGameObject) as GameObject;
		itemInstance.transform.parent = spawnedItemParent;
		itemInstance.transform.localScale = CoreSharedUtils.One;
		itemInstance.transform.localPosition = CoreSharedUtils.Zero;
		itemInstance.transform.localRotation = CoreSharedUtils.Identity;
		// Applied recursively, so child objects share the parent's layer too.
		itemInstance.SetLayerRecursively(spawnedItemParent.gameObject.layer);

		
		labelName.text = inItemName;

		spinScript.enabled = inSpinnable;

		// Setup runs synchronously, so the loading group is shown and hidden again within this one
		// call.
		Loading(false);
	}

	//=============ANIMATOR INTERFACE================//
	void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
		SharedUtils.SetActiveUI(spawnedItemParent.gameObject, !inValue);
	}
}
