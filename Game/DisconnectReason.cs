/// <summary>
/// Reasons a connection ended, numbered from Lost 0 to RegisterAccount 5.
/// </summary>
public enum DisconnectReason
{
	Lost,
	Manual,
	Idle,
	Focus,
	Disciplined,
	RegisterAccount
}
