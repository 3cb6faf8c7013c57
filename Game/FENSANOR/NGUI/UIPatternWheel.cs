/*
 * Binds the generic def wheel to avatar patterns. It lists the user pattern list, starts from the
 * customizer avatar's current pattern, and applies a pick by its bundle id.
 */
using System.Collections.Generic;

namespace FENSANOR.NGUI
{
	/// <summary>
	/// The customizer's pattern wheel: the eye wheel's ring over the user pattern list.
	/// </summary>
	public class UIPatternWheel : UIDefWheel<AvatarPatternDef>
	{
		protected override List<AvatarPatternDef> DefList
		{
			get { return AvatarPatternChartData.instance.AvatarUserPatternList; }
		}

		protected override AvatarPatternDef AvatarDef
		{
			// Looked up from the current avatar's patternDefID each time it is read.
			get { return AvatarPatternChartData.GetDefWithDefID( Customizer.avatarInfo.patternDefID, true ); }
		}

		protected override string IconBundleID( AvatarPatternDef inDef )
		{
			return inDef.iconBundleID;
		}

		protected override void Apply( AvatarPatternDef inDef )
		{
			Customizer.SetPattern( inDef.bundleID );
		}

		public AvatarPatternDef SelectedPattern
		{
			get { return Selected; }
			set { Selected = value; }
		}

		public void RefreshPattern( AvatarPatternDef inSelectedPatternDef )
		{
			Refresh( inSelectedPatternDef );
		}
	}
}
