/*
 * Base for ring wheels that pick objects instead of colours. On start, a coroutine run on
 * GCR.instance waits until the customiser has avatar info, takes the ring menu from this object,
 * waits one frame and calls SetupWheel. The virtual hooks are empty here: subclasses fill the
 * wheel and handle clicks, next, previous and clear. Loading toggles the loading group.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FENSANOR.NGUI
{
	[RequireComponent( typeof( UIRingMenu ) )]
	public class UIObjectWheel : ManagedBehaviour
	{
		/// <summary>The window whose look the wheel sets: the one its layout gives, else the open avatar customiser.</summary>
		public MonoBehaviour customizer;
		protected IWheelCustomizer Customizer { get { return customizer as IWheelCustomizer ?? UI_AvatarCustomizer.instance; } }
		public UIRingMenu RingMenu;

		public UI_Btn_RingMenu ButtonTemplate;
		public UITexture       SelectedTexture;

		public GameObject      GroupLoading;
		
		public override void MStart()
		{
			base.MStart();

			GCR.instance.StartCoroutine( StartRoutine() );
		}

		private IEnumerator StartRoutine()
		{
			while( Customizer.avatarInfo == null )
			{
				yield return null;
			}

			// Replaces any inspector-assigned ring menu with the one on this object.
			RingMenu = GetComponent<UIRingMenu>();
			yield return null;

			SetupWheel();
		}

		public virtual void SetupWheel() { }
		public virtual void BtnClicked( int inIndex ) { }
		public virtual void Next() { }
		public virtual void Previous() { }
		public virtual void Clear() { }

		protected void Loading( bool inLoading )
		{
			SharedUtils.SetActiveUI( GroupLoading, inLoading );
		}
	}
}
