namespace MiniGames
{
	using System;

	/// <summary>
	/// Lists drawn with EnumListAttribute hold one entry per enum value, in the enum's value
	/// order; these map between a value and its entry, also for enums whose values have gaps.
	/// </summary>
	public partial class EnumListAttribute
	{
		/// <summary>
		/// The position of inValue among the enum's values, or -1 when it is not one of them.
		/// </summary>
		public static int EnumValueToIndex<T>(T inValue) where T : struct
		{
			Array values = Enum.GetValues(typeof(T));
			for (int i = 0; i < values.Length; i++)
			{
				if (values.GetValue(i).Equals(inValue))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// The enum value at position inIndex, or inDefault when the index is out of range.
		/// </summary>
		public static T EnumIndexToValue<T>(int inIndex, T inDefault) where T : struct
		{
			Array values = Enum.GetValues(typeof(T));
			if (inIndex < 0 || inIndex >= values.Length)
				return inDefault;
			return (T)values.GetValue(inIndex);
		}
	}
}
