/*
 * Shows a scrolling grid of buyable bundle packs, with one button per available entry of a given
 * list. Open loads the window asynchronously and then calls Setup, which spawns the buttons and
 * switches to a left pivot once more than three exist.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class UI_Window_Bundles : FENSANOR.NGUI.AJPWWindow
{
    public static UI_Window_Bundles instance { get; private set; }
    public UIGrid grid;
    public UIScrollView scrollview;
    public UI_Btn_Bundle bundlePrefab;
    /// <summary>
    /// The load callback looks the window up by name instead of using its argument, and only then
    /// passes the list.
    /// </summary>
    public static void Open(ListDef inListDef)
    {
        System.Action<FENSANOR.NGUI.AJPWWindow> onWindowLoaded = (FENSANOR.NGUI.AJPWWindow window) =>
        {
            UI_Window_Bundles bundlesWindow = AJPWWindowManager.GetWindow("UI_Window_Bundles") as UI_Window_Bundles;
            bundlesWindow.Setup(inListDef);
        };

        GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Bundles", onWindowLoaded));
    }
    public void Setup(ListDef inBundlePackList)
    {
        FindBundlePacks(inBundlePackList);
    }

    void FindBundlePacks(ListDef inBundlePackList)
    {
        scrollview.ResetPosition();

        if (inBundlePackList == null) { return; }

        // Only the entry at index 0 is spawned selected. When the first ref is missing or not
        // buyable, no button starts selected.
        for (int i = 0; i < inBundlePackList.refs.Count; i++)
        {
            BundlePackDef def = ChartDataObject<BundlePackDef, BundlePackChartData>.GetDefWithDefID(inBundlePackList.refs[i]);
            if (def == null || !def.IsAvailableToBuy) { continue; }
            // StartCoroutine runs SpawnButton up to its first yield right away, so the button is
            // already a grid child when childCount is read below.
            StartCoroutine(SpawnButton(def, i == 0));
        }

        // For example, four or more buttons switch the grid and the scroll content to a left
        // pivot, so the row starts at the left edge.
        if (grid.transform.childCount > 3)
        {
            grid.pivot = UIWidget.Pivot.Left;
            scrollview.contentPivot = UIWidget.Pivot.Left;
        }

        scrollview.ResetPosition();
        grid.Reposition();
    }


    IEnumerator SpawnButton(BundlePackDef inBundlePackDef, bool inSetSelected)
    {
        ImageDef imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(inBundlePackDef.imageIconRef);
        // A pack whose icon def cannot be found gets no button.
        if (imageDef == null) { yield break; }

        UI_Btn_Bundle newButtonFromPrefab = SharedUtils.Instance(bundlePrefab) as UI_Btn_Bundle;
        newButtonFromPrefab.transform.parent = grid.transform;
        newButtonFromPrefab.transform.localScale = CoreSharedUtils.One;
        newButtonFromPrefab.transform.localPosition = CoreSharedUtils.Zero;
        newButtonFromPrefab.transform.localRotation = CoreSharedUtils.Identity;
        newButtonFromPrefab.Setup(inBundlePackDef, inSetSelected);

        yield break;
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
    }
}
