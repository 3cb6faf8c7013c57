/*
 * Each frame shows the full sprite only above 0.957 and the fill sprite only strictly between 0
 * and 0.957, so neither shows at exactly 0 or 0.957.
 */
using UnityEngine;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_RoundedSlider : ManagedBehaviour
{
	public GameObject spriteSliderFull;
	public GameObject spriteSliderFill;
	public UISlider slider;

	public override void MUpdate()
	{
		base.MUpdate();

		SharedUtils.SetActiveUI(spriteSliderFull, slider.value > 0.957);
		SharedUtils.SetActiveUI(spriteSliderFill, slider.value > 0 && slider.value < 0.957);
	}
}
