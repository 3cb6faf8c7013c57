/*
 * Runs the tutorial chest sequence. Appear, started as a coroutine by the caller, tweens the chest
 * in and then makes it touchable and highlighted. A touch disables the Touchable and starts
 * OpenChest, which plays the open animation, grants the gems from the chest's bundle, and waits
 * for the gift popup so its close event can hand control back to the tutorial manager.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class TutorialChest : MonoBehaviour
{
	public ParticleSystem gemParticle;
	public ParticleSystem focusParticle;
	public TweenScale appearTweenScale;
	public TweenPosition appearTweenPos;
	public Animation chestAnimation;

	public IEnumerator Appear()
	{
		appearTweenScale.PlayForward();
		appearTweenPos.PlayForward();

		// Only the scale tween's timing sets the wait; for example, a duration of 0.5 and a delay
		// of 0.25 give 0.75 seconds before the chest can be touched.
		float tweenDuration = appearTweenScale.duration + appearTweenScale.delay;

		TutorialAudio.PlayTreasureChestAppear();

		yield return new WaitForSeconds(tweenDuration);

		GetComponent<Touchable>().enabled = true;

		HilightChest();
	}

	private void HilightChest()
	{
		focusParticle.Play();
		TutorialAudio.PlayFocusCircleSound();
	}

	public void TouchStart(Touchable inToucable)
	{
		// Disabling the Touchable first keeps a second touch from starting another OpenChest.
		inToucable.enabled = false;

		StartCoroutine(OpenChest());

		TutorialAudio.PlayButtonSelect();
	}

	private IEnumerator OpenChest()
	{
		focusParticle.Stop();
		TutorialAudio.PlayTreasureChestOpen();
		gemParticle.Play();
		chestAnimation.Play("Open");

		yield return new WaitForSeconds(chestAnimation.GetClip("Open").length);
		chestAnimation.Play("OpenIdle");
		yield return new WaitForSeconds(1.5f);
		// Gem count comes from chart data under a fixed def ID: the chest's bundle, which the server
		// gives (a free bundle: its gems reach the account); the popup shows them.
		int gemAmount = ChartDataObject<BundlePackDef, BundlePackChartData>.GetDefWithDefID("17717",true).gems;
		ShopXtHandler.RequestBundleBuy("17717");
		UI_Popup_Gift.GiveGems(gemAmount, GiftFromType.Minigame);

		UI_Popup_Gift window = null;

		// The popup may not be registered yet, so the window manager is polled once per frame.
		while( window == null )
		{
			window = AJPWWindowManager.GetWindow("UI_Popup_Gift") as UI_Popup_Gift;
			yield return null;
		}

		// The tutorial continues once the reward popup has finished closing.
		window.OnCloseCompleteEvent.AddListener(TutorialManager.instance.OnRewardMenuClosed);
	}

}
