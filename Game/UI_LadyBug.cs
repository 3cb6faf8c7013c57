/*
 * Drives a ladybug Animator from taps and timers. Each managed update first reads the current
 * base-layer state and clears the Buzz or Blink bool once that state is reached and not in
 * transition. It then counts down the fly and blink timers. While the ladybug sits idle, the first
 * two taps make it buzz; a later tap sets Fly, plays tween group 88 and starts a three-second
 * timer, and when that timer ends it plays group 89. Land resets the tap count.
 */
using UnityEngine;


[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_LadyBug : ManagedBehaviour
{
	public Animator ladyBug;
	public AnimatorStateInfo currentBaseState;
	
	private float flyDuration = 3f;
	private float flyTimer;
	private float blinkTimer;
	private float blinkTime;
	public int tapCount;
	
	static int buzzState = Animator.StringToHash("Base Layer.Bzzz");
	static int idleState = Animator.StringToHash("Base Layer.SitIdle");
	static int flyState = Animator.StringToHash("Base Layer.FlyIdle_A");
	static int blinkState = Animator.StringToHash("Base Layer.SitIdle_Blink");
	
	
	public override void MStart()
	{
		base.MStart();
		tapCount = 0;
		// Random.Range with int arguments excludes the maximum, so the blink interval is a whole
		// number from 3 to 7 seconds. It is fixed for this instance, and Blink re-arms the timer
		// with it every time.
		blinkTime = Random.Range(3, 8);
		blinkTimer = blinkTime;
	}
	
	public override void MUpdate()
	{
		base.MUpdate();
		LadyBugAnim();

		// flying ladybug timer
		if (flyTimer > 0f)
		{
			flyTimer -= Time.deltaTime;
			if (flyTimer <= 0f) {
				FlyBack();
			}
		}
		
		// blink timer
		if (blinkTimer > 0f) {
			blinkTimer -= Time.deltaTime;
			if (blinkTimer <= 0f) {
				Blink();
			}
		}
	}
	
	public void LadyBugTap() {
		if (currentBaseState.fullPathHash == idleState) {
			if (tapCount <= 1) { // first two taps buzzes
				
				ladyBug.SetBool("Buzz", true);
				
			} else { // third tap flys away and returns
				
				ladyBug.SetBool("Fly", true);
				
				// tween fly away
				UIUtils.PlayTweenGroup(gameObject, 88);
				
				// start fly away timer
				StartFlyTimer();
			}
		}
		// The count rises on every tap, even outside idle. Taps made during a buzz therefore still
		// move the ladybug toward flying away.
		tapCount++;
	}
	void LadyBugAnim() {
		currentBaseState = ladyBug.GetCurrentAnimatorStateInfo(0);
		
		if (currentBaseState.fullPathHash == buzzState) {
			if (!ladyBug.IsInTransition(0)) {
				ladyBug.SetBool ("Buzz", false);
			}
		}
		
		if (currentBaseState.fullPathHash == blinkState) {
			if (!ladyBug.IsInTransition(0)) {
				ladyBug.SetBool ("Blink", false);
			}
		}
	}
	
	void StartFlyTimer() {
		flyTimer = flyDuration;
	}
	
	void FlyBack() {
		UIUtils.PlayTweenGroup(gameObject, 89);
	}
	
	public void Land() {
		ladyBug.SetBool("Fly", false);
		tapCount = 0;
		ladyBug.transform.localRotation = Quaternion.identity;
	}
	
	public void Blink() {
		if (currentBaseState.fullPathHash != buzzState && currentBaseState.fullPathHash != flyState) {
			if (!ladyBug.IsInTransition(0)) {
				ladyBug.SetBool("Blink", true);
			}
		}
		blinkTimer = blinkTime;
	}
}
