/*
 * Store button for a traveling salesman. Setup fixes the store type so SetStoreType keeps it, and
 * a click allows the leave speech before the usual store flow.
 */
using FENSANOR.NGUI;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_EnterStoreButton_TravelingSalesman : UI_EnterStoreButton
{
    public override void BtnClicked_EnterStore()
    {
		TravelingSalesmanStateMachine_Speech.allowLeaveSpeech = true;
		base.BtnClicked_EnterStore();
    }

    public void Setup(StoreDef inStoreDef, TravelingSalesman inParentSalesman)
    {
        _storeType = StoreManager.EStoreType.TRAVELINGSALESMAN;
    }
}
