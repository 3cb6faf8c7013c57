using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FENSANOR.NGUI
{
	public class UIEyeWheel : UIObjectWheel
	{
		private List<AvatarEyeDef> _eyes;

		private UI_Btn_RingMenu[] 		mButtons;
		private int 					mSelectedEyeIndex;


		/// <summary>
		/// The eye list is fetched lazily, as in the colour wheel; before the buttons exist the
		/// setter stores only the index.
		/// </summary>
		public AvatarEyeDef SelectedEye
		{
			get
			{
				if( _eyes == null )
				{
					_eyes = AvatarEyeChartData.instance.AvatarUserEyeList;
				}
				return _eyes[ mSelectedEyeIndex ];
			}

			set
			{
				if( _eyes == null )
				{
					_eyes = AvatarEyeChartData.instance.AvatarUserEyeList;
				}
				for( int i = 0; i < _eyes.Count; i++ )
				{
					if( _eyes[ i ] == value )
					{
						if( mButtons == null )
						{
							mSelectedEyeIndex = i;
						}
						else
						{
							SetEye( i, true );
						}
					}
				}
			}
		}


		/// <summary>
		/// Selects the avatar's current eye before the buttons exist, so only the icon and avatar
		/// update; a button is selected when it is created. With no match, index 0 or the previous
		/// index stays.
		/// </summary>
		public override void SetupWheel()
		{
			base.SetupWheel();


			if( _eyes == null )
			{
				_eyes = AvatarEyeChartData.instance.AvatarUserEyeList;
			}
			AvatarEyeDef selected = AvatarEyeChartData.GetDefWithDefID( Customizer.avatarInfo.eyeDefID, true );
			for( int i = 0; i < _eyes.Count; i++ )
			{
				if( _eyes[ i ] == selected )
				{
					mSelectedEyeIndex = i;
					break;
				}
			}

			SetEye( mSelectedEyeIndex, true );

			mButtons = new UI_Btn_RingMenu[ _eyes.Count ];
			for( int i = 0; i < _eyes.Count; i++ )
			{
				UI_Btn_RingMenu button = SharedUtils.Instance( ButtonTemplate ) as UI_Btn_RingMenu;
				button.Setup( this, _eyes[ i ].iconBundleID, i );
				mButtons[i] = button;
				RingMenu.Add( button.gameObject, true );

				if( SelectedEye == _eyes[ i ] )
				{
					RingMenu.Select( button.gameObject );
				}
			}

			RingMenu.Reposition();
			RingMenu.OnSelectEvent.AddListener( OnRingMenuSelect );
		}

		private void SetEye( int inIndex, bool inSelect )
		{
			mSelectedEyeIndex = inIndex;

			if( inSelect )
			{
				GCR.instance.StartCoroutine( SetEyeRoutine() );

				if( mButtons != null )
				{
					RingMenu.Select( mButtons[ inIndex ].gameObject );
				}
			}

			Customizer.SetEyes( SelectedEye.bundleID );
		}

		/// <summary>
		/// Shows the loading group while the icon loads from cache and hides it again afterwards;
		/// the texture is only replaced when loading returned a texture.
		/// </summary>
		private IEnumerator SetEyeRoutine()
		{
			if( mSelectedEyeIndex >= _eyes.Count )
			{
				yield break;
			}

			Loading( true );

			Texture2D iconStore = null;
			string bundleID = _eyes[ mSelectedEyeIndex ].iconBundleID;
			yield return GCR.instance.StartCoroutine( ObjectCacheManager.instance.GetCachedObject<Texture2D>(
				bundleID, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI,
				( loadedTexture ) =>
				{
					iconStore = loadedTexture;
				}
			) );

			if( iconStore != null && SelectedTexture != null )
			{
				SelectedTexture.mainTexture = iconStore;
				SelectedTexture.MakePixelPerfect();
			}

			Loading( false );
		}

		public void RefreshEye(AvatarEyeDef inSelectedEyeDef) {
			if( mButtons != null )
			{
				_eyes = null;
				_eyes = AvatarEyeChartData.instance.AvatarUserEyeList;

				for( int i = 0; i < _eyes.Count; i++ )
				{
					if( inSelectedEyeDef.defID == _eyes[ i ].defID )
					{
						SetEye( i, true );
						break;
					}
				}
			}
		}


		public override void BtnClicked( int inIndex )
		{
			base.BtnClicked( inIndex );

			SetEye( inIndex, true );
		}

		/// <summary>
		/// Ring selection already moved the indicator, so the button is not selected again.
		/// </summary>
		void OnRingMenuSelect( GameObject selected )
		{
			UIColorWheelButtonBase button = selected.GetComponent<UIColorWheelButtonBase>();
			if( button )
			{
				SetEye( button.Index, false );
			}
		}

		public override void Next()
		{
			base.Next();

			int index = mSelectedEyeIndex + 1;
			if( index >= _eyes.Count )
			{
				index = 0;
			}

			SetEye( index, true );
		}

		public override void Previous()
		{
			base.Previous();

			int index = mSelectedEyeIndex - 1;
			if( index < 0 )
			{
				index = _eyes.Count - 1;
			}

			SetEye( index, true );
		}
	}
}
