/*
 * Shows the player's pack crest on the attached UITexture, or a fixed image definition when there
 * is no pack info. It refreshes on start and again on each successful crest-change message, and it
 * listens only while enabled.
 */
using UnityEngine;
public class UI_MyPackWidgetCrest : UI_MyPackWidget
{
    public override void MStart()
    {
        base.MStart();
        CheckMyPack();
    }

    public override void MOnEnable()
    {
        base.MOnEnable();
        // Paired with the removal in MOnDisable, so a disabled widget receives no crest updates.
        CoreMessageManager.AddListener<PackCrestChangeMessage>("Network.#pcc", OnPackCrestChange, string.Empty);
    }

    public override void MOnDisable()
    {
        base.MOnDisable();
        CoreMessageManager.RemoveListener<PackCrestChangeMessage>("Network.#pcc", OnPackCrestChange, string.Empty);
    }

    public override void CheckMyPack()
    {
        base.CheckMyPack();
        UITexture texture = GetComponent<UITexture>();
        if (texture == null)
        {
            return;
        }
        // Without pack info, the texture is set from a hard-coded image definition ID instead of a
        // crest.
        if (PackManager.myPackInfo == null)
        {
            ImageDef imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("45624", true);
            SharedUtils.SetIconUsingImageDef(imageDef, texture, null, false);
        }
        else
        {
            PackUtils.SetPackCrest(PackManager.myPackInfo.crestInfo, texture);
        }
    }

    public void OnPackCrestChange(PackCrestChangeMessage msg)
    {
        // A failed change leaves the current crest in place.
        if (msg.Success)
        {
            CheckMyPack();
        }
    }
}
