using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Result object containing the headers and dict of non gsp vars
/// </summary>
public class CSVReaderOutput
{
	/// <summary>
	/// The string array of all column header names in file
	/// </summary>
	public List<string> headerNames;
	
	/// <summary>
	/// Dictionary with key = [Column1, Column2] and value = {[Value1], [Value2]}
	/// </summary>
	public Dictionary<string, string> defLines;
	
	/// <summary>
	/// constructor setting the inHeaderNames and the def lines built from inKeys and inValues
	/// </summary>
	public CSVReaderOutput(List<string> inHeaderNames, List<string> inKeys, List<string> inValues)
	{
		headerNames = inHeaderNames;
		// Presized to the key count.
		defLines = new Dictionary<string, string>(inKeys.Count);
		for(int i = 0; i < inKeys.Count; i++)
		{
			// Add throws on a duplicate or null key. inValues needs at least as many entries as
			// inKeys, or the index throws ArgumentOutOfRangeException.
			defLines.Add(inKeys[i], inValues[i]);
		}
	}
}
