/// <summary>
/// Types of special property behavoir the SpecialPropertyAnimation class supports.
/// </summary>
public enum SpecialPropertyType
{
	/// <summary>
	/// None is 0 and is the default. The property types take the explicit values 1 to 6.
	/// </summary>
	None		=	0,
	Dance		=	1,
	Scale		= 	2,
	SlowMo		= 	3,
	Shader		= 	4,
	Hover		= 	5,
	Jump		= 	6
}
