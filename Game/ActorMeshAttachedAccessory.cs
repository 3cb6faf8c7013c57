/*
 * Manages one avatar accessory made of up to five separately placed pieces (centered, front-left,
 * front-right, back-left, back-right) and applies shared operations to whichever pieces exist.
 * Three tint values are stored in colorRed, colorGreen and colorBlue. SetColor writes one slot
 * and, when any piece transform is set, calls UpdateColors to push all three to the _RedColor,
 * _GreenColor and _BlueColor properties through SetAllChildColors on each present transform.
 * SetColorFromIndex and SetColorFromDefIDs both feed SetColor. SetProbeMultColor writes straight
 * to renderer materials, SetQuality stores and applies a shader quality, and Destroy and SetActive
 * act on the piece GameObjects.
 */
using UnityEngine;

public class ActorMeshAttachedAccessory
{
    public ClothingInfo info;
    public AvatarAccessoryDef def;
    public AvatarAccessoryOptions data;
    public AvatarAccessoryFootOptions footData;
    public ActorMeshAccessoryAttachPoint attachPoint;
    public bool disableEarLayer;
    public bool useLOD;
    /// <summary>
    /// Every method checks each piece's GameObject, Renderer or Transform on its own, so any subset
    /// of the five pieces may be present.
    /// </summary>
    public GameObject accObjCentered;
    public GameObject accObjFrontLeft;
    public GameObject accObjFrontRight;
    public GameObject accObjBackLeft;
    public GameObject accObjBackRight;
    public GameObject attachment;
    public Renderer accRendererCentered;
    public Renderer accRendererFrontLeft;
    public Renderer accRendererFrontRight;
    public Renderer accRendererBackLeft;
    public Renderer accRendererBackRight;
    public Transform accTransCentered;
    public Transform accTransFrontLeft;
    public Transform accTransFrontRight;
    public Transform accTransBackLeft;
    public Transform accTransBackRight;
    /// <summary>
    /// Tint slots 0, 1 and 2 as indexed by SetColor; they are kept even when no piece transform
    /// exists, and a later UpdateColors call applies the stored values.
    /// </summary>
    public Color colorRed;
    public Color colorGreen;
    public Color colorBlue;

    /// <summary>
    /// Starts at Low and is overwritten by SetQuality whether or not any piece exists.
    /// </summary>
    public AssetQualityLevel _quality = AssetQualityLevel.Low;

    public System.Collections.Generic.List<GameObject> setAttachments = new System.Collections.Generic.List<GameObject>(0);

    /// <summary>
    /// Destroys only the five piece objects; the fields are not cleared, but Unity's overloaded
    /// null checks used elsewhere in this class treat destroyed objects as null, and attachment and
    /// setAttachments are not touched.
    /// </summary>
    public void Destroy()
    {
        ActorMesh.SafeDestroy(accObjCentered);
        ActorMesh.SafeDestroy(accObjFrontLeft);
        ActorMesh.SafeDestroy(accObjFrontRight);
        ActorMesh.SafeDestroy(accObjBackLeft);
        ActorMesh.SafeDestroy(accObjBackRight);
    }

    public void SetActive(bool inActive)
    {
        // The bool cast is Unity's existence test, false for null and for destroyed objects, so
        // missing pieces are skipped.
        if ((bool)accObjCentered)
        {
            accObjCentered.SetActive(inActive);
        }
        if ((bool)accObjFrontLeft)
        {
            accObjFrontLeft.SetActive(inActive);
        }
        if ((bool)accObjFrontRight)
        {
            accObjFrontRight.SetActive(inActive);
        }
        if ((bool)accObjBackLeft)
        {
            accObjBackLeft.SetActive(inActive);
        }
        if ((bool)accObjBackRight)
        {
            accObjBackRight.SetActive(inActive);
        }
    }

    public void SetColorFromIndex(int inIndex)
    {
        // Each row of def.colors supplies slots 0 to 2 from its first three entries; with Count 3,
        // inIndex 3 gives 3 <= 3 and returns without changing anything.
        if (def.colors == null || def.colors.Count <= inIndex)
        {
            return;
        }
        // Each SetColor call may run UpdateColors, so one index change can push all three colors
        // to the pieces up to three times.
        SetColor(0, def.colors[inIndex][0]);
        SetColor(1, def.colors[inIndex][1]);
        SetColor(2, def.colors[inIndex][2]);
    }

    public void SetColorFromDefIDs(string color1DefID, string color2DefID, string color3DefID, string color4DefID)
    {
        // The first three IDs are looked up in the color chart in order, and their primaryColor
        // values fill slots 0, 1 and 2.
        SetColor(0, ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(color1DefID).primaryColor);
        SetColor(1, ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(color2DefID).primaryColor);
        SetColor(2, ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(color3DefID).primaryColor);
    }

    public void SetColor(int inID, Color inColor)
    {
        // IDs outside 0 to 2 are ignored, so SetColor(3, c) changes no slot and pushes nothing.
        if (inID > 2 || inID < 0)
        {
            return;
        }
        switch (inID)
        {
            case 0:
                colorRed = inColor;
                break;
            case 1:
                colorGreen = inColor;
                break;
            case 2:
                colorBlue = inColor;
                break;
        }
        // Colors are pushed only when at least one piece transform exists; otherwise the new value
        // waits in its field for a later UpdateColors.
        if (accTransCentered != null || accTransFrontLeft != null || accTransFrontRight != null || accTransBackLeft != null || accTransBackRight != null)
        {
            UpdateColors();
        }
    }

    /// <summary>
    /// Writes _ProbeColorMult and _ProbeColorAdd on every shared material of each piece that has
    /// both a transform and a renderer. A null argument leaves that property untouched, so
    /// SetProbeMultColor(m, null) changes only the multiplier. Because sharedMaterials are edited,
    /// the change reaches every renderer using the same material assets.
    /// </summary>
    public void SetProbeMultColor(Color? inMult, Color? inAdd)
    {
        if (accTransCentered != null && accRendererCentered != null)
        {
            for (int i = 0; i < accRendererCentered.sharedMaterials.Length; i++)
            {
                Material mat = accRendererCentered.sharedMaterials[i];
                if (inMult.HasValue)
                {
                    mat.SetColor("_ProbeColorMult", inMult.Value);
                }
                if (inAdd.HasValue)
                {
                    mat.SetColor("_ProbeColorAdd", inAdd.Value);
                }
            }
        }
        if (accTransFrontLeft != null && accRendererFrontLeft != null)
        {
            for (int j = 0; j < accRendererFrontLeft.sharedMaterials.Length; j++)
            {
                Material mat2 = accRendererFrontLeft.sharedMaterials[j];
                if (inMult.HasValue)
                {
                    mat2.SetColor("_ProbeColorMult", inMult.Value);
                }
                if (inAdd.HasValue)
                {
                    mat2.SetColor("_ProbeColorAdd", inAdd.Value);
                }
            }
        }
        if (accTransFrontRight != null && accRendererFrontRight != null)
        {
            for (int k = 0; k < accRendererFrontRight.sharedMaterials.Length; k++)
            {
                Material mat3 = accRendererFrontRight.sharedMaterials[k];
                if (inMult.HasValue)
                {
                    mat3.SetColor("_ProbeColorMult", inMult.Value);
                }
                if (inAdd.HasValue)
                {
                    mat3.SetColor("_ProbeColorAdd", inAdd.Value);
                }
            }
        }
        if (accTransBackLeft != null && accRendererBackLeft != null)
        {
            for (int l = 0; l < accRendererBackLeft.sharedMaterials.Length; l++)
            {
                Material mat4 = accRendererBackLeft.sharedMaterials[l];
                if (inMult.HasValue)
                {
                    mat4.SetColor("_ProbeColorMult", inMult.Value);
                }
                if (inAdd.HasValue)
                {
                    mat4.SetColor("_ProbeColorAdd", inAdd.Value);
                }
            }
        }
        // The last piece uses an early return rather than an if block; the effect is the same
        // because nothing follows it.
        if (!(accTransBackRight != null) || !(accRendererBackRight != null))
        {
            return;
        }
        for (int m = 0; m < accRendererBackRight.sharedMaterials.Length; m++)
        {
            Material mat5 = accRendererBackRight.sharedMaterials[m];
            if (inMult.HasValue)
            {
                mat5.SetColor("_ProbeColorMult", inMult.Value);
            }
            if (inAdd.HasValue)
            {
                mat5.SetColor("_ProbeColorAdd", inAdd.Value);
            }
        }
    }

    /// <summary>
    /// Pushes all three stored colors to every present piece, regardless of which slot changed.
    /// </summary>
    public void UpdateColors()
    {
        if (accTransCentered != null)
        {
            accTransCentered.SetAllChildColors("_RedColor", colorRed);
            accTransCentered.SetAllChildColors("_GreenColor", colorGreen);
            accTransCentered.SetAllChildColors("_BlueColor", colorBlue);
        }
        if (accTransFrontLeft != null)
        {
            accTransFrontLeft.SetAllChildColors("_RedColor", colorRed);
            accTransFrontLeft.SetAllChildColors("_GreenColor", colorGreen);
            accTransFrontLeft.SetAllChildColors("_BlueColor", colorBlue);
        }
        if (accTransFrontRight != null)
        {
            accTransFrontRight.SetAllChildColors("_RedColor", colorRed);
            accTransFrontRight.SetAllChildColors("_GreenColor", colorGreen);
            accTransFrontRight.SetAllChildColors("_BlueColor", colorBlue);
        }
        if (accTransBackLeft != null)
        {
            accTransBackLeft.SetAllChildColors("_RedColor", colorRed);
            accTransBackLeft.SetAllChildColors("_GreenColor", colorGreen);
            accTransBackLeft.SetAllChildColors("_BlueColor", colorBlue);
        }
        if (accTransBackRight != null)
        {
            accTransBackRight.SetAllChildColors("_RedColor", colorRed);
            accTransBackRight.SetAllChildColors("_GreenColor", colorGreen);
            accTransBackRight.SetAllChildColors("_BlueColor", colorBlue);
        }
    }

    /// <summary>
    /// Pieces assigned after this call are not updated by it; only the stored _quality keeps the
    /// level.
    /// </summary>
    public void SetQuality(AssetQualityLevel inQuality)
    {
        _quality = inQuality;
        // For each present piece, the quality is applied to the child multi-shaders first and they
        // are then marked dirty.
        if (accTransCentered != null)
        {
            accTransCentered.SetAllChildMultiShaderQuality(inQuality);
            accTransCentered.SetAllChildMultiShaderDirty();
        }
        if (accTransFrontLeft != null)
        {
            accTransFrontLeft.SetAllChildMultiShaderQuality(inQuality);
            accTransFrontLeft.SetAllChildMultiShaderDirty();
        }
        if (accTransFrontRight != null)
        {
            accTransFrontRight.SetAllChildMultiShaderQuality(inQuality);
            accTransFrontRight.SetAllChildMultiShaderDirty();
        }
        if (accTransBackLeft != null)
        {
            accTransBackLeft.SetAllChildMultiShaderQuality(inQuality);
            accTransBackLeft.SetAllChildMultiShaderDirty();
        }
        if (accTransBackRight != null)
        {
            accTransBackRight.SetAllChildMultiShaderQuality(inQuality);
            accTransBackRight.SetAllChildMultiShaderDirty();
        }
    }
}
