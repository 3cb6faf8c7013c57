/*
 * Lists, as buttons in a scrolling grid, the non-renewing subscription products named in a chart
 * list. MStart builds the buttons and then turns off the HUD loading indicator. Nothing is built
 * unless both global flags read true.
 */
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_Subscription : AJPWWindow
{
    [Header("Scrolling")]
    public UIGrid grid;
    public UIScrollView scroll;
    public UI_Btn_Subscription btnSubscriptionPrefab;

    public static void Open()
    {
        GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Subscription", null));
    }

    public override void MStart()
    {
        base.MStart();
        BuildSubscriptionButtons();
        UI_HUD.instance.Loading(false);
    }

    public void BuildSubscriptionButtons()
    {
        bool subscriptionsEnabled = GlobalChartData.GetBoolWithDefID("36754", false);
        bool storeEnabled = GlobalChartData.GetBoolWithDefID("22147", false);
        // Both flags must be true; otherwise the grid is left empty and the scroll is not reset.
        if (!subscriptionsEnabled || !storeEnabled)
        {
            return;
        }
        scroll.ResetPosition();
        ListDef subscriptionList = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID("36782", true);
        if (subscriptionList != null)
        {
            // Entries with an invalid ID, with no IAP def, or with any other purchase type are
            // skipped.
            for (int i = 0; i < subscriptionList.refs.Count; i++)
            {
                string defID = subscriptionList.refs[i];
                if (!BaseDef.isValidDefID(defID))
                {
                    continue;
                }
                IAPDef iapDef = ChartDataObject<IAPDef, IAPChartData>.GetDefWithDefID(defID, true);
                if (iapDef == null || iapDef.iapType != IAPDef.EIAPType.NON_RENEWING_SUBSCRIPTION)
                {
                    continue;
                }
                UI_Btn_Subscription subscriptionButton = SharedUtils.Instance(btnSubscriptionPrefab) as UI_Btn_Subscription;
                subscriptionButton.transform.parent = grid.transform;
                subscriptionButton.transform.localScale = CoreSharedUtils.One;
                subscriptionButton.transform.localPosition = CoreSharedUtils.Zero;
                subscriptionButton.Setup(iapDef);
            }
        }
        // After the children are added, the scroll is reset again and the grid lays them out.
        scroll.ResetPosition();
        grid.Reposition();
    }
}
