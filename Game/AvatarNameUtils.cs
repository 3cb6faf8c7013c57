/*
 * Builds random avatar names from chart-driven word lists and tells callers which list feeds each
 * name barrel. BuildNameDefLists replaces the shared static nameDefLists array on every call, with
 * two lists for pets or three for players, and both GetNameDefListForBarrel and GenerateRandomName
 * call it before reading the array. For French, Portuguese and Spanish the order of the later word
 * parts is swapped, both when mapping barrels and when assembling a generated name.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class AvatarNameUtils
{
	/// <summary>
	/// Starts as an empty array, so any index read before BuildNameDefLists has run would throw.
	/// </summary>
	static List<string>[] nameDefLists = new List<string>[0];

	public static bool IsCurrentLanguageReversed()
	{
		SystemLanguage language = GlobalSettingsManager.instance.language;

		return ( language == SystemLanguage.French ||
				language == SystemLanguage.Portuguese ||
				language == SystemLanguage.Spanish
			);
	}

	/// <summary>
	/// Fills slots in the order given by the trailing comments: pets get adjective then noun,
	/// players get adjective, noun, then adverb.
	/// </summary>
	static void BuildNameDefLists(bool inPet)
	{
		if (inPet)
		{
			nameDefLists = new List<string>[2];
			for( int namePartIndex = 0; namePartIndex < 2; namePartIndex++ )
			{
				string namePartCategory = "-1";
				switch( namePartIndex )
				{
				case 0:
					namePartCategory = "28907"; //.AdjectiveForPet;
					break;
				case 1:
					namePartCategory = "28908"; //.NounForPet;
					break;
				}

				nameDefLists[namePartIndex] = ListChartData.GetListWithDefID( namePartCategory );
			}			
		}
		else
		{
			nameDefLists = new List<string>[3];
			for( int namePartIndex = 0; namePartIndex < 3; namePartIndex++ )
			{
				string namePartCategory = "-1";
				switch( namePartIndex )
				{
				case 0:
					namePartCategory = "17383"; //.AdjectiveForPlayer;
					break;
				case 1:
					namePartCategory = "17382"; //.NounForPlayer;
					break;
				case 2:
					namePartCategory = "17384"; //.AdverbForPlayer;
					break;
				}
				
				nameDefLists[namePartIndex] = ListChartData.GetListWithDefID( namePartCategory );
			}
		}
	}

	/// <summary>
	/// Barrels are numbered from 1. Example: player barrel 2 in a reversed language maps to index
	/// 1, then swaps to 2; pet barrel 1 reversed maps to 0, then swaps to 1. An index outside the
	/// built array throws.
	/// </summary>
	public static List<string> GetNameDefListForBarrel(int inBarrelIndex, bool inPet)
	{
		BuildNameDefLists(inPet);

		// Map the barrel index down 1 to access the name part lists.
		int nameDefListMap = inBarrelIndex - 1;
		if( !inPet )
		{
			// On a reversed language, swap the second and third list indices.
			if( IsCurrentLanguageReversed() )
			{
				if( nameDefListMap == 1 ) nameDefListMap = 2;
				else if( nameDefListMap == 2 ) nameDefListMap = 1;
			}
		}
		else
		{
			if( IsCurrentLanguageReversed() )
			{
				if( nameDefListMap == 0 ) nameDefListMap = 1;
				else if( nameDefListMap == 1 ) nameDefListMap = 0;
			}
		}

		return nameDefLists[nameDefListMap];
	}

	public static string GenerateRandomName()
	{
		BuildNameDefLists(false);

		// Generate a random name here.
		string randomName = string.Empty;
		string localizationDefId;
		
		if (nameDefLists[0] != null)
		{
			// The integer overload of Random.Range excludes its upper bound, so the index stays
			// below Count; an empty list still throws on index 0.
			localizationDefId = nameDefLists[0][ UnityEngine.Random.Range(0,nameDefLists[0].Count) ];
			{
				LocalizationDef ld = ChartDataObject<LocalizationDef,LocalizationChartData>.GetDefWithDefID( localizationDefId, true );
				if (ld != null)
				{
					randomName += ld.GetAsMaleOrFemale(false);
					randomName += " ";
				}
			}
		}
		
		// Example: in Spanish noun is 2 and adverb is 1, so the second word comes from list 2 and
		// the last word from list 1.
		int noun = IsCurrentLanguageReversed() ? 2 : 1;
		int adverb = IsCurrentLanguageReversed() ? 1 : 2;
		
		bool female = false;
		
		if (nameDefLists[noun] != null)
		{
            localizationDefId = nameDefLists[noun][ UnityEngine.Random.Range(0, nameDefLists[noun].Count) ];
			LocalizationDef ld = ChartDataObject<LocalizationDef,LocalizationChartData>.GetDefWithDefID( localizationDefId, true );
			{
				if (ld != null)
				{
					randomName += ld.GetAsMaleOrFemale(false);
					// The noun's gender is kept so the final word is picked in the matching form
					// through GetAsMaleOrFemale(female).
					female = ld.IsFemale;
				}
			}
		}
		
		if (nameDefLists[adverb] != null)
		{
            localizationDefId = nameDefLists[adverb][ UnityEngine.Random.Range(0, nameDefLists[adverb].Count) ];
			LocalizationDef ld = ChartDataObject<LocalizationDef,LocalizationChartData>.GetDefWithDefID( localizationDefId, true );
			{
				if (ld != null)
				{
					randomName += ld.GetAsMaleOrFemale(female);
				}
			}
		}
		
		return randomName;
	}
}
