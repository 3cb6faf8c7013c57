/*
 * Instantiates the HUD page-counter prefab under this object at start, keeps its label and
 * background hidden, then shows "current/total" once UpdatePageCount runs. MStart must run first;
 * a prefab without a label destroys this object.
 */
using UnityEngine;

public class UI_PageSystem_PageCounter : ManagedBehaviour {
    private UILabel _label;
    private UISprite _spriteBG;

    public override void MStart() {
        base.MStart();

       var theInstance =  SharedUtils.Instance(UI_HUD.instance.prefabPageCounter) as GameObject;
        theInstance.transform.parent = this.transform;
        theInstance.transform.localPosition = CoreSharedUtils.Zero;
        theInstance.transform.localScale = CoreSharedUtils.One;
        theInstance.transform.localRotation = CoreSharedUtils.Identity;

        _label = theInstance.GetComponentInChildren<UILabel>();
        // Passing true also finds a sprite on an inactive object, unlike the label search above.
        _spriteBG = theInstance.GetComponentInChildren<UISprite>(true);
        
        if(_label == null) {
            if (_spriteBG != null) {
                SharedUtils.SetActiveUI(_spriteBG.gameObject, false);
            }
            Destroy(this.gameObject);
            return;
        }
        if (_spriteBG != null) {
            SharedUtils.SetActiveUI(_spriteBG.gameObject, false);
        }
        SharedUtils.SetActiveUI(_label.gameObject, false);
        _label.text = string.Empty;
    }

    public void UpdatePageCount(int inCurrentIndex, int inTotalPageCount) {
        // This also returns early when MStart has not run yet or found no background sprite.
        if (_spriteBG == null || _label == null) {
            return;
        }
		
		for(int i = 0; i < transform.childCount; i ++)
		{
			Transform child = transform.GetChild(i);
			
			
			// The children stay visible only when there is more than one page.
			SharedUtils.SetActiveUI(child.gameObject, (inTotalPageCount > 1));
		}
        SharedUtils.SetActiveUI(_spriteBG.gameObject, true);
        SharedUtils.SetActiveUI(_label.gameObject, true);
        // The index is zero-based, so index 0 of 3 pages shows "1/3".
        var current = inCurrentIndex + 1;
        _label.text = current.ToString() + "/" + inTotalPageCount.ToString();
    }
}
