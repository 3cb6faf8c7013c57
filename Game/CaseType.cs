/// <summary>
/// Describes the possible types of text casing.
/// </summary>
public enum CaseType
{
	/// <summary>
	/// AllUpper is 0, so a CaseType field that is never set means all uppercase.
	/// </summary>
	AllUpper, // All letters will be set to Uppercase.
	AllLower, // All letters will be set to Lowercase.
	FirstUpper, // Given text will have only the first letter set to Uppercase with the rest lowercased.
}
