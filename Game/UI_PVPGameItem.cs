/*
 * Shows one mini-game entry: Setup stores the definition, sets the localized name and starts
 * SetTexture on the shared GCR runner, which shows the loading group and disables the button,
 * looks up the level, sets the icon and hides loading a frame later. A click passes the stored
 * definition to the local avatar's PVP host flow and closes the actions window.
 */
using UnityEngine;
using System.Collections;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_PVPGameItem : ManagedBehaviour
{
	public UILabel	labelGameName;
	public UITexture textureGameIcon;
	public GameObject groupLoading;
	public UIButton button;

	private MiniGameDef _def;

	public void Setup(MiniGameDef inDef)
	{
		_def = inDef;
		labelGameName.text = LocalizationChartData.GetString(_def.localizedNameID);

		GCR.instance.StartCoroutine(SetTexture(inDef));
	}

	private IEnumerator SetTexture(MiniGameDef inDef)
	{
		Loading(true);
		LevelDef _levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(inDef.levelRef, true);

		if (_levelDef == null)
		{
			yield break;
		}

		SharedUtils.SetIconUsingImageDefID(inDef.imageRef, textureGameIcon, SharedUtils.EImageQuality.DeviceLow);
		// Waits one frame after the icon request before the loading group is hidden and the button
		// is re-enabled.
		yield return null;
		Loading(false);
	}

	public void BtnClicked_Game()
	{
		if (Avatar_Local.instance)
		{
			Avatar_Local.instance.ShowHostPVP(_def);

			AJPWWindowManager.CloseWindow("UI_Window_Actions");
		}
	}

	void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
		this.button.isEnabled = !inValue;
	}
}
