/*
 * Serializable report reasons with explicit numbers; 8 to 12, 15 and 16 are unassigned.
 */
using System;

[Serializable]
public enum ReportPlayerRule
{
	Bully						= 1,
	Language					= 2,
	PersonalInfo				= 3,
	Security					= 4,
	BadDen						= 5,
	Scamming					= 6,
	Relationship				= 7,
	Username					= 13,
	JamAGram					= 14,
    PackName                    = 17
}
