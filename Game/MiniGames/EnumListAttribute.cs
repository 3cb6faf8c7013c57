/*
 * Property attribute that stores a type, a label width fraction and, when the type is an enum, the
 * enum's member names.
 */
namespace MiniGames
{
	using System;
	using UnityEngine;

	public partial class EnumListAttribute : PropertyAttribute
	{
		public readonly Type enumType;

		public readonly float labelWidthPercent;

		public readonly bool isEnum;

		public readonly string[] enumNames;

		public EnumListAttribute(Type inEnumType, float inLabelWidthPercent = 0.35f)
		{
			enumType = inEnumType;
			// Clamp01 turns 1.4 into 1 and -0.2 into 0.
			labelWidthPercent = Mathf.Clamp01(inLabelWidthPercent);

			if (enumType != null)
			{
				isEnum = enumType.IsEnum;

				if (isEnum)
				{
					enumNames = Enum.GetNames(inEnumType);
				}
			}
			else
			{
				isEnum = false;
				enumNames = null;
			}
		}
	}
}
