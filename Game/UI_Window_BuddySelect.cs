/*
 * Builds buddy rows for a selection list. Each row copies the template, takes its parent's layer,
 * keeps its local transform when reparented and uses compose mode.
 */
using UnityEngine;

public class UI_Window_BuddySelect : UI_BuddyList
{
    protected override UI_BuddyRow CreateRow(Transform parent, BuddyInfo buddyInfo, BuddyList_Tabs tab)
    {
        UI_BuddyRow row = Instantiate(buddyTemplate);
        Transform rowTransform = row.transform;
        rowTransform.SetParent(parent.transform, false);
        row.gameObject.layer = parent.gameObject.layer;
        row.mode = UI_Buddy.RowSelectAction.COMPOSE;
        row.SetBuddyInfo(buddyInfo, tab == BuddyList_Tabs.Nearby);
        return row;
    }
}
