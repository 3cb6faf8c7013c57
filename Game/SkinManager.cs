/*
 * Holds colour schemes set up in the editor and applies them to UI widgets. Five static accessors
 * read the singleton's schemeInfos list at fixed indexes 0 to 4. SetColor picks a scheme, then
 * either its label or background colour, and assigns that to the widget.
 */
using UnityEngine;

public class SkinManager : SingletonManagerBase<SkinManager>
{
	[System.Serializable]
	public class SchemeInfo
	{
		public Color label;

		public Color background;
	}

	public enum EScheme
	{
		SCHEME_A,
		SCHEME_B,
		SCHEME_C,
		SCHEME_D,
		SCHEME_E
	}

	public enum EType
	{
		LABEL,
		BACKGROUND
	}

	[RootSelector("Skin Gems", "BundleIDChartData")]
	public string skinGems;

	[RootSelector("Skin Sapphires", "BundleIDChartData")]
	public string skinSapphires;

	[RootSelector("Skin Tickets", "BundleIDChartData")]
	public string skinTickets;

	/// <summary>
	/// Order matters: entry 0 is scheme A through entry 4 for scheme E. The list needs at least
	/// five entries or the accessors throw.
	/// </summary>
	public System.Collections.Generic.List<SchemeInfo> schemeInfos = new System.Collections.Generic.List<SchemeInfo>();

	public static SchemeInfo schemeA
	{
		get
		{
			// Fails with ArgumentOutOfRangeException on an empty list. The later accessors need
			// indexes up to 4 in the same way.
			return instance.schemeInfos[0];
		}
	}

	public static SchemeInfo schemeB
	{
		get
		{
			return instance.schemeInfos[1];
		}
	}

	public static SchemeInfo schemeC
	{
		get
		{
			return instance.schemeInfos[2];
		}
	}

	public static SchemeInfo schemeD
	{
		get
		{
			return instance.schemeInfos[3];
		}
	}

	public static SchemeInfo schemeE
	{
		get
		{
			return instance.schemeInfos[4];
		}
	}

	/// <summary>
	/// Example: SetColor(w, SCHEME_C, BACKGROUND) goes through schemeC to schemeInfos[2].background
	/// and writes it to w.color. The widget is left unchanged only if an enum value has no case.
	/// </summary>
	public static void SetColor(UIWidget inWidget, EScheme inScheme, EType inType)
	{
		switch (inScheme)
		{
		case EScheme.SCHEME_A:
			switch (inType)
			{
			case EType.LABEL:
				inWidget.color = schemeA.label;
				break;
			case EType.BACKGROUND:
				inWidget.color = schemeA.background;
				break;
			}
			break;
		case EScheme.SCHEME_B:
			switch (inType)
			{
			case EType.LABEL:
				inWidget.color = schemeB.label;
				break;
			case EType.BACKGROUND:
				inWidget.color = schemeB.background;
				break;
			}
			break;
		case EScheme.SCHEME_C:
			switch (inType)
			{
			case EType.LABEL:
				inWidget.color = schemeC.label;
				break;
			case EType.BACKGROUND:
				inWidget.color = schemeC.background;
				break;
			}
			break;
		case EScheme.SCHEME_D:
			switch (inType)
			{
			case EType.LABEL:
				inWidget.color = schemeD.label;
				break;
			case EType.BACKGROUND:
				inWidget.color = schemeD.background;
				break;
			}
			break;
		case EScheme.SCHEME_E:
			switch (inType)
			{
			case EType.LABEL:
				inWidget.color = schemeE.label;
				break;
			case EType.BACKGROUND:
				inWidget.color = schemeE.background;
				break;
			}
			break;
		}
	}
}
