/*
 * Wraps one word definition as a lookup from tag to localization def ID, plus its category list.
 * Slots use IsInCategory and HasTag to pick eligible words, and GetWordVariant to fetch the form
 * that matches their tag.
 */
using System;
using System.Collections.Generic;
using DG.DeInspektor.Attributes;
using UnityEngine;


namespace MiniGames.MadLibs
{
	public class MadLibsWordOption
	{
		public MadLibsWordOption(MadLibsWordOptionDef inDef)
		{
			
			_wordVariants = new Dictionary<string, string>();
			// tags and localizationDefIDs are paired by index; a repeated tag makes Dictionary.Add
			// throw.
			for(int i = 0; i < inDef.localizationDefIDs.Count; i++)
			{
				_wordVariants.Add(inDef.tags[i], inDef.localizationDefIDs[i]);
			}
			
			_categories = new List<string>(inDef.categories);
		}	
			
		
		public bool IsInCategory(string inCategory)
		{
			return _categories.Contains(inCategory);
		}
		
		public bool HasTag(string inTag)
		{
			return _wordVariants.ContainsKey(inTag);
		}
		
		public string GetWordVariant(string inTag)
		{
			if(_wordVariants.ContainsKey(inTag))
				return _wordVariants[inTag];
			
			// An unknown tag returns the string "-1" rather than null.
			return "-1";
		}
		
		private Dictionary<string, string> _wordVariants;
		private List<string> _categories;
		
	}
}
