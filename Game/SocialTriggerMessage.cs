/// <summary>
/// Wraps one interactive social trigger in a message object.
/// </summary>
public class SocialTriggerMessage : Message
{
	public InteractiveSocialTrigger trigger;

	public SocialTriggerMessage(InteractiveSocialTrigger inTrigger)
	{
		trigger = inTrigger;
	}
}
