/*
 * Holds a named list def whose first ref names a chart and whose remaining refs are entries, plus
 * a separate list of strings.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ListDef : BaseDef
{
	public string localizedNameID;

	/// <summary>
	/// Stays "-1" when the Refs column is empty.
	/// </summary>
	public string refsChart = "-1";
	public List<string> refs = new List<string>();

	public List<string> strings = new List<string>();

	public override void LoadEntry()
	{
		base.LoadEntry();
		this.localizedNameID = LoadString ("LocalizedNameRef");
		this.refs = LoadStringList("Refs");
		// Example: Refs of [A, x, y] gives refsChart A and refs [x, y].
		if (refs.Count > 0)
		{
			refsChart = refs[0];
			refs.RemoveAt(0);
		}
		// Strings are split on '|' rather than the default separator.
		this.strings = LoadStringList("Strings", '|');
	}
}
