/*
 * On an NGUI click, broadcasts the OnHUDButtonPress message through the core message manager.
 */
using UnityEngine;

namespace FENSANOR.NGUI{
	public class UIHUDButton : MonoBehaviour {
		void OnClick () {
			CoreMessageManager.SendMessageOld ("OnHUDButtonPress");
		}
	}
}
