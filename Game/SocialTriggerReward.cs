/*
 * Grants a reward-chart reward on one of two events. The first is when socialTrigger broadcasts
 * activation and socialCollider reports the local player as activating it. The second is when a
 * jam-cam photo's rect overlaps the on-screen box of rewardPhotoObjectRenderer. SetRewardEvent
 * removes the current listener before adding the new one, and MOnDestroy sets it to None so no
 * listener outlives the object.
 */
using System;
using UnityEngine;
using DG.DeInspektor.Attributes;
using DG.Tweening;

public class SocialTriggerReward : ManagedBehaviour
{	
	public enum RewardEvent
	{
		OnActivate,
		OnJamCamPhoto,
		None
	}
	
	public enum RewardType
	{
		RewardChart,
	}
		
	public InteractiveSocialCollider socialCollider;
	public InteractiveSocialTrigger socialTrigger;
	public RewardEvent rewardEventType;
	public RewardType rewardType;
	
	[RootSelectorCompact("Reward Def ID", "RewardChartData", null, false, false)]
	public string rewardDefID;
	
	public Renderer rewardPhotoObjectRenderer;
	
	/// <summary>
	/// Records which listener is registered. It starts as None, so the first call removes nothing.
	/// </summary>
	private RewardEvent _currentRewardEventType = RewardEvent.None;
		
    public override void MStart()
    {
        base.MStart();
		
		SetRewardEvent(rewardEventType);
	}
	
	private void SetRewardEvent(RewardEvent inEventType)
	{
		// Removing first means that setting the same type twice does not register a second
		// listener.
		switch (_currentRewardEventType)
		{
			case RewardEvent.OnActivate:
				CoreMessageManager.RemoveListener<SocialTriggerMessage>("OnSocialTriggerActivated", SocialTriggerActivated);
				break;
			case RewardEvent.OnJamCamPhoto:
				CoreMessageManager.RemoveListener<JamCamMessage>("OnJamCamPhoto", JamCamPhotoTaken);
				break;
		}
		
		switch (inEventType)
		{
			case RewardEvent.OnActivate:
				CoreMessageManager.AddListener<SocialTriggerMessage>("OnSocialTriggerActivated", SocialTriggerActivated, string.Empty);
				break;
			case RewardEvent.OnJamCamPhoto:
				CoreMessageManager.AddListener<JamCamMessage>("OnJamCamPhoto", JamCamPhotoTaken, string.Empty);
				break;
		}
		
		_currentRewardEventType = inEventType;
	}
	
    public override void MOnDestroy()
    {
        base.MOnDestroy();
		
		SetRewardEvent(RewardEvent.None);
	}
	
	public void SocialTriggerActivated(SocialTriggerMessage inMessage)
	{
		if (inMessage.trigger == socialTrigger)
		{
			if (socialCollider.IsLocalPlayerActivatingSocialTrigger(socialTrigger))
			{
				RewardPrize();
			}
		}
	}
	
	public void JamCamPhotoTaken(JamCamMessage inMessage)
	{
		if (RewardPhotoObjectInView(inMessage.photoCamera, inMessage.photoRect))
		{
			RewardPrize();
		}
	}
	
	private bool RewardPhotoObjectInView(Camera photoCam, Rect photoRect)
	{
		bool ret = false;
		if (rewardPhotoObjectRenderer != null && rewardPhotoObjectRenderer.enabled && rewardPhotoObjectRenderer.gameObject.activeInHierarchy)
		{
			Bounds adjustedBound = rewardPhotoObjectRenderer.bounds;
			adjustedBound.size *= .7f;		// give the bounding box a little room to neglect itty-bitty overlaps
			if (photoCam != null)
			{
				// The shrunk box's world corners are projected to screen space. Example: corners
				// at (100,50) and (300,250) give a 200x200 rect centred on (200,150).
				Vector2 minScreenPos = photoCam.WorldToScreenPoint(adjustedBound.min);
				Vector2 maxScreenPos = photoCam.WorldToScreenPoint(adjustedBound.max);
				
				Vector2 size = maxScreenPos - minScreenPos;
				Rect overlapTestRect = new Rect(0, 0, size.x, size.y);
				overlapTestRect.center = Vector2.Lerp(minScreenPos, maxScreenPos, .5f);

				if (overlapTestRect.Overlaps(photoRect))
				{
					ret = true;
				}
			}
		}
		
		return ret;
	}
	
	private void RewardPrize()
	{
		switch (rewardType)
		{
			case RewardType.RewardChart:
				// This fires on every qualifying event, and nothing here limits repeats.
				RewardChartData.TriggerReward(rewardDefID);
                break;
		}
	}
	
	[DeMethodButton("Reset Reward Tracking")]
	private void ResetReward()
	{
	}
}
