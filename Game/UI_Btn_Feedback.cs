/*
 * Opens the feedback window of the configured type after confirming the servers are reachable. For
 * the CreateAvatar type, the button hides itself when the player is not logged in.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_Feedback : ManagedBehaviour
{
	public UI_Window_Feedback.FeedbackType feedbackType;

	public override void MOnEnable()
	{
		base.MOnEnable();
		Setup(feedbackType);
	}

	public void Setup(UI_Window_Feedback.FeedbackType inType)
	{
		feedbackType = inType;
		if (feedbackType == UI_Window_Feedback.FeedbackType.CreateAvatar && !NetworkManager.IsLoggedIn)
		{
			SharedUtils.SetActiveUI(gameObject, false);
		}
	}

	public void BtnClicked_OpenFeedbackWindow()
	{
		// The button stays disabled while the reachability check runs. The callback re-enables it
		// whether or not the servers were reached.
		ToggleButtonCollider(false);
		GCR.instance.StartCoroutine(NetworkManager.CanReachAJPWServers(delegate(bool connected)
		{
			if (connected)
			{
				UI_Window_Feedback.Open(feedbackType);
			}
			ToggleButtonCollider(true);
		}, false));
	}

	private void ToggleButtonCollider(bool inValue)
	{
		UIButton component = gameObject.GetComponent<UIButton>();
		if ((bool)component)
		{
			component.isEnabled = inValue;
		}
	}
}
