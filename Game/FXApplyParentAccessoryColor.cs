/*
 * Copies one colour from an accessory onto this GameObject's particle start colour and material
 * colour. The serialized channel choice picks one of three accessory colour slots. The
 * attached-accessory path reads the colour directly, while the den-item path looks it up by def
 * ID. Both paths then write to whichever of a ParticleSystem and a MeshRenderer exist on the same
 * GameObject.
 */
using UnityEngine;

public class FXApplyParentAccessoryColor : ManagedBehaviour
{
  #region Vars

  [System.Serializable]
  public enum UseColor
  {
    Red,
    Green,
    Blue,
  }

  public UseColor useColor;

  #endregion

  #region Public Methods

  /// <summary>
  /// Applies the chosen accessory colour channel to this object's particles and material.
  /// </summary>
  public void ApplyColorFromActorAccessory(ActorMeshAttachedAccessory inAttachedAcc)
  {
    // White stays only if the enum holds a value outside the three cases.
    Color useColor = Color.white;
    switch(this.useColor)
    {
      case UseColor.Red:
        useColor = inAttachedAcc.colorRed;
        break;

      case UseColor.Green:
        useColor = inAttachedAcc.colorGreen;
        break;

      case UseColor.Blue:
        useColor = inAttachedAcc.colorBlue;
        break;
    }

    ParticleSystem particleSystem = GetComponent<ParticleSystem>();
    if(particleSystem != null)
    {
      particleSystem.SetStartColor(useColor);
    }

    MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
    if(meshRenderer != null && meshRenderer.sharedMaterial != null)
    {
      // Using material rather than sharedMaterial gives this renderer its own material copy, so
      // other renderers that share the asset keep their colour.
      meshRenderer.material.SetColor( "_Color", useColor );
    }
  }

  /// <summary>
  /// If the colour def for the chosen slot is not found, the method returns and nothing is changed.
  /// </summary>
  public void ApplyColorFromDenAccessory(DenItem inDenItem)
  {
    Color useColor = Color.white;
    switch(this.useColor)
    {
      case UseColor.Red:
        // Each channel maps to its own slot, so Green reads color2DefID and Blue reads
        // color3DefID.
        ColorDef colDef1 = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(inDenItem.denAccessoryInfo.color1DefID);
        if(colDef1 == null)
          return;
        else
          useColor = colDef1.primaryColor;
        break;

      case UseColor.Green:
        ColorDef colDef2 = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(inDenItem.denAccessoryInfo.color2DefID);
        if(colDef2 == null)
          return;
        else
          useColor = colDef2.primaryColor;
        break;

      case UseColor.Blue:
        ColorDef colDef3 = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(inDenItem.denAccessoryInfo.color3DefID);
        if(colDef3 == null)
          return;
        else
          useColor = colDef3.primaryColor;
        break;
    }

    // This point is reached only when the chosen slot's def was found.
    ParticleSystem particleSystem = GetComponent<ParticleSystem>();
    if(particleSystem != null)
    {
      particleSystem.SetStartColor(useColor);
    }

    MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
    if(meshRenderer != null && meshRenderer.sharedMaterial != null)
    {
      meshRenderer.material.SetColor( "_Color", useColor );
    }
  }

  #endregion
}
