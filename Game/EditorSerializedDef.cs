/*
 * Plain container for a def's name strings, its ID and a string-to-string field map.
 */
using System.Collections.Generic;

public class EditorSerializedDef
{
	public string defName = string.Empty;
	public string lowerDefName = string.Empty;
	public string defID = string.Empty;
	public Dictionary<string,string> fields = new Dictionary<string, string>();
}
