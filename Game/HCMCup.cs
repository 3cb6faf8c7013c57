/*
 * Shows one color variant of one cup type by switching GameObjects on and off: ChangeCup hides
 * every variant of every type, then activates the requested one. The shown pair is kept in cupType
 * and cupColorIndex. These fields change only after the range checks pass, so UpdateCupGraphics
 * and CycleCupColor work from the last pair that was actually applied.
 */
using UnityEngine;

public class HCMCup : MonoBehaviour{
    [System.Serializable]
    public class Cup
    {
        public GameObject[]    cupColors;
    }

    public int      cupType;
    public int      cupColorIndex;

    public Cup[]    cups;

    public void UpdateCupGraphics () {
        ChangeCup(cupType, cupColorIndex);
    }

    public void ChangeCup(int inCupType, int inColorIndex) {
        
        // Requests past the end of either table return without touching any variant or the stored
        // indices, so whatever was visible stays visible.
        if(cups == null || cups.Length <= 0 || inCupType >= cups.Length)
            return;

        GameObject[] colorArray = cups[inCupType].cupColors;

        if(colorArray == null || colorArray.Length <= 0 || inColorIndex >= colorArray.Length)
            return;

        // Passing -1 clears every type, not just the new one, so a variant left on from a
        // previously shown type cannot remain next to the new cup.
        HideCup(-1);

        ShowCup(inCupType, inColorIndex);

        cupType         = inCupType;
        cupColorIndex   = inColorIndex;
    }

    /// <summary>
    /// The modulo wraps past the last color of the current type: with 3 colors, index 2 becomes (2
    /// + 1) % 3 = 0, then ChangeCup applies it.
    /// </summary>
    public void CycleCupColor() {

        // rotate colors
        cupColorIndex = (cupColorIndex + 1) % cups[cupType].cupColors.Length;

        UpdateCupGraphics();
    }

    /// <summary>
    /// -1 is the marker for all types and recurses once per type; any other value hides only that
    /// type's color variants.
    /// </summary>
    void HideCup(int inCupType) {

        // hide all cups
        if(inCupType == -1)
        {
            for(int indx = 0; indx < cups.Length; indx++)
                HideCup(indx);
        }

        // hide specific cupColors
        else
        {
            for(int indx = 0; indx < cups[inCupType].cupColors.Length; indx++)
                cups[inCupType].cupColors[indx].SetActive(false);
        }
    }

    void ShowCup(int inCupType, int inColor)
    {
        cups[inCupType].cupColors[inColor].SetActive(true);
    }
    

    public Material GetCurrentCupMaterial()
    {
        Material mat = null;

        // Looks in the currently shown variant's hierarchy, so the result follows the last applied
        // cup and color; it is null when that variant has no Renderer.
        Renderer ren = cups[cupType].cupColors[cupColorIndex].GetComponentInChildren<Renderer>();

        if(ren)
            mat = ren.material;

        return mat;
    }
}
