/// <summary>
/// Language IDs; 5 is unassigned, so Russian is 6 after German 4.
/// </summary>
public enum LanguageId
{
	English		= 			0,
    Spanish     =           1,
    Portuguese  =           2,
    French      =           3,
    German      =           4,
    Russian     =           6,         
}
