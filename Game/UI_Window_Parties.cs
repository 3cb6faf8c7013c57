/*
 * Lists the current parties as a column of buttons and rebuilds that list each time the window
 * opens. UpdateButtons first sizes the list area according to whether the summer carnival is
 * active. It then refreshes PartyManager's data, clears the old buttons and creates one button for
 * each party that has a definition. Finally it has the grid reposition its children and resets the
 * scroll view. The buttons are destroyed again when the window is disabled, and the carnival
 * button's teleport depends on the flag stored by the last UpdateButtons call.
 */
using UnityEngine;

public class UI_Window_Parties : FENSANOR.NGUI.AJPWWindow
{
    public UIGrid partyButtonParent;
    public UI_Btn_Party prefabPartyButtonTemp;    
    public UIScrollView scrollView;

    [Header("Carnival")]
    public UIWidget widgetPartyListSize;
    public GameObject groupCarvinal;
    private bool _carnivalEnabled = false;    

    protected override void OnOpen()
    {
        base.OnOpen();
        UpdateButtons();
        UI_HUD.instance.Loading(false);
    }

    public void UpdateButtons()
    {        
        _carnivalEnabled = SharedUtils.IsSummerCarnival();
        // When the carnival group is shown, the party list area takes the smaller height, 1200
        // instead of 1553.
        SharedUtils.SetActiveUI(groupCarvinal, _carnivalEnabled);
        if(_carnivalEnabled)
        {
            widgetPartyListSize.height = 1200;
        }
        else
        {
            widgetPartyListSize.height = 1553;
        }
        
        // Without a PartyManager, the layout above still changes, but the existing buttons are
        // left untouched.
        if (PartyManager.instance == null)
        {
            return;
        }

        PartyManager.instance.UpdateParties();

        SharedUtils.DestroyChildren(partyButtonParent.transform);

        for (int i = 0; i < PartyManager.instance.parties.Count; ++i)
        {
            PartyManager.PartyInfo partyInfo = PartyManager.instance.parties[i];
            // A party without a def is skipped but still uses up its index, so names can have
            // gaps; if party 1 has no def, the buttons are named "0" and "2".
            if (partyInfo.partyDef == null)
            {
                continue;
            }

            UI_Btn_Party newPartyButton = SharedUtils.Instance(prefabPartyButtonTemp) as UI_Btn_Party;
            newPartyButton.transform.parent = partyButtonParent.transform;
            newPartyButton.transform.localPosition = CoreSharedUtils.Zero;
            newPartyButton.transform.localRotation = CoreSharedUtils.Identity;
            newPartyButton.transform.localScale = CoreSharedUtils.One;

            if (i == 0)
            {
                newPartyButton.gameObject.name = "0";
            }
            else
            {
                newPartyButton.gameObject.name = i.ToString();
            }

            newPartyButton.Setup(partyInfo);
        }

        // The grid is repositioned and the scroll view reset only after every new child is in
        // place.
        partyButtonParent.repositionNow = true;
        scrollView.ResetPosition();        
    }

    public override void MOnDisable()
    {
        base.MOnDisable();
        //destroy in OnDisable because OnDestroy is not guaranteed to be called
        // and we can get some weirdness when transitioning from one nav menu to another.
        for (int i = 0; i < partyButtonParent.transform.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount stays the same during the
            // loop and each index reaches a child.
            Transform child = partyButtonParent.transform.GetChild(i);
            Destroy(child.gameObject);
        }
    }    
    
    public void BtnClicked_SummerCarnival()
    {
        // The teleport happens only if the carnival was active at the last UpdateButtons call; all
        // windows close in either case.
        if(_carnivalEnabled)
        {
            RoomManager.instance.TeleportToLevel("37842");
        }

        AJPWWindowManager.CloseAll(false);
    }
}
