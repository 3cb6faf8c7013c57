/*
 * Declares bit flags for creation: AllImplicit (3) equals ImplicitPK | ImplicitIndex, and
 * AutoIncPK (4) is a separate bit.
 */
using System;
namespace SQLite4Unity3d
{
	[Flags]
	public enum CreateFlags
	{
		None = 0,
		ImplicitPK = 1,
		ImplicitIndex = 2,
		AllImplicit = 3,
		AutoIncPK = 4
	}
}
