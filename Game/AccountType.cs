/// <summary>
/// Membership of an account, as the server sends it (a number on the wire).
/// </summary>
public enum AccountType
{
	NonMember = 0,
	Member = 1,
	PremiumMember = 2,
}
