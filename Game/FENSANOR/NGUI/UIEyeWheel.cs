/*
 * Supplies the generic def wheel with the user eye list, the avatar's current eye (looked up by
 * its eye def ID) and each eye's icon. Picking an eye passes its bundle ID to Customizer.SetEyes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FENSANOR.NGUI
{
	public class UIEyeWheel : UIDefWheel<AvatarEyeDef>
	{
		protected override List<AvatarEyeDef> DefList
		{
			get { return AvatarEyeChartData.instance.AvatarUserEyeList; }
		}

		protected override AvatarEyeDef AvatarDef
		{
			get { return AvatarEyeChartData.GetDefWithDefID( Customizer.avatarInfo.eyeDefID, true ); }
		}

		protected override string IconBundleID( AvatarEyeDef inDef )
		{
			return inDef.iconBundleID;
		}

		/// <summary>
		/// Sends the eye's bundle ID to the customiser, not its def ID.
		/// </summary>
		protected override void Apply( AvatarEyeDef inDef )
		{
			Customizer.SetEyes( inDef.bundleID );
		}

		/// <summary>
		/// SelectedEye and RefreshEye only forward to the base Selected and Refresh.
		/// </summary>
		public AvatarEyeDef SelectedEye
		{
			get { return Selected; }
			set { Selected = value; }
		}

		public void RefreshEye(AvatarEyeDef inSelectedEyeDef) {
			Refresh( inSelectedEyeDef );
		}
	}
}
