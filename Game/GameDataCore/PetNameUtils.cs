using System.Collections.Generic;
using UnityEngine;

namespace GameDataCore
{
	/// <summary>
	/// Pet names are two parts picked from the pet name lists: an adjective (list 28907) and a noun
	/// (list 28908). A stored name made of name keys ("adjectiveID|nounID") is shown localized.
	/// </summary>
	public static class PetNameUtils
	{
		public const string AdjectiveListID = "28907";
		public const string NounListID = "28908";

		private static readonly char[] _separators = new char[] { '|', ',', ' ' };

		/// <summary>
		/// The shown name for a name made of localization keys; parts that are not keys are kept as
		/// they are. Reversed languages put the noun first.
		/// </summary>
		public static string GetLocalizedName(string inNameKeys)
		{
			if (string.IsNullOrEmpty(inNameKeys))
			{
				return inNameKeys;
			}

			string[] parts = inNameKeys.Split(_separators, System.StringSplitOptions.RemoveEmptyEntries);
			List<string> words = new List<string>();
			for (int i = 0; i < parts.Length; i++)
			{
				words.Add(BaseDef.isValidDefID(parts[i]) && char.IsDigit(parts[i][0]) ? LocalizationChartData.GetString(parts[i]) : parts[i]);
			}
			if (words.Count == 2 && AvatarNameUtils.IsCurrentLanguageReversed())
			{
				words.Reverse();
			}
			return string.Join(string.Empty, words.ToArray());
		}

		/// <summary>
		/// A random adjective and noun from the pet name lists, already localized.
		/// </summary>
		public static string GenerateRandomName()
		{
			string adjective = RandomWord(AdjectiveListID);
			string noun = RandomWord(NounListID);
			if (AvatarNameUtils.IsCurrentLanguageReversed())
			{
				return Join(noun, adjective);
			}
			return Join(adjective, noun);
		}

		private static string RandomWord(string inListID)
		{
			List<string> list = ListChartData.GetListWithDefID(inListID);
			if (list == null || list.Count == 0)
			{
				return string.Empty;
			}
			return LocalizationChartData.GetString(list[Random.Range(0, list.Count)]);
		}

		private static string Join(string inFirst, string inSecond)
		{
			if (string.IsNullOrEmpty(inFirst))
			{
				return inSecond;
			}
			if (string.IsNullOrEmpty(inSecond))
			{
				return inFirst;
			}
			return inFirst + inSecond;
		}
	}
}
