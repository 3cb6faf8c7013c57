/// <summary>
/// Discipline reasons; None is 0 and the rest count up in order to Unauthorized at 12.
/// </summary>
public enum DisciplineReason
{
    None = 0,
    Unknown1,
    Unknown2,
    Mean,
    Language,
    Personal,
    Security,
    Den,
	InappropriateBehavior,
	Scamming,
	TOSViolation,
	OtherBehavior,       
	Unauthorized,          
}
