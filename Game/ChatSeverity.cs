/// <summary>
/// Chat severity ranks; Medium is set to 2, so High is 3 and Severe 4.
/// </summary>
public enum ChatSeverity
{
	None,
	Medium = 2,
	High,
	Severe
}
