using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FENSANOR.NGUI
{
	public class UIPatternWheel : UIObjectWheel
	{
		private List<AvatarPatternDef> _patterns;

		private UI_Btn_RingMenu[] 		mButtons;
		private int 					mSelectedPatternIndex;


		/// <summary>
		/// The pattern list is fetched lazily, as in the colour wheel; before the buttons exist the
		/// setter stores only the index.
		/// </summary>
		public AvatarPatternDef SelectedPattern
		{
			get
			{
				if( _patterns == null )
				{
					_patterns = AvatarPatternChartData.instance.AvatarUserPatternList;
				}
				return _patterns[ mSelectedPatternIndex ];
			}

			set
			{
				if( _patterns == null )
				{
					_patterns = AvatarPatternChartData.instance.AvatarUserPatternList;
				}
				for( int i = 0; i < _patterns.Count; i++ )
				{
					if( _patterns[ i ] == value )
					{
						if( mButtons == null )
						{
							mSelectedPatternIndex = i;
						}
						else
						{
							SetPattern( i, true );
						}
					}
				}
			}
		}


		/// <summary>
		/// Selects the avatar's current pattern before the buttons exist, so only the icon and avatar
		/// update; a button is selected when it is created. With no match, index 0 or the previous
		/// index stays.
		/// </summary>
		public override void SetupWheel()
		{
			base.SetupWheel();


			if( _patterns == null )
			{
				_patterns = AvatarPatternChartData.instance.AvatarUserPatternList;
			}
			AvatarPatternDef selected = AvatarPatternChartData.GetDefWithDefID( Customizer.avatarInfo.patternDefID, true );
			for( int i = 0; i < _patterns.Count; i++ )
			{
				if( _patterns[ i ] == selected )
				{
					mSelectedPatternIndex = i;
					break;
				}
			}

			SetPattern( mSelectedPatternIndex, true );

			mButtons = new UI_Btn_RingMenu[ _patterns.Count ];
			for( int i = 0; i < _patterns.Count; i++ )
			{
				UI_Btn_RingMenu button = SharedUtils.Instance( ButtonTemplate ) as UI_Btn_RingMenu;
				button.Setup( this, _patterns[ i ].iconBundleID, i );
				mButtons[i] = button;
				RingMenu.Add( button.gameObject, true );

				if( SelectedPattern == _patterns[ i ] )
				{
					RingMenu.Select( button.gameObject );
				}
			}

			RingMenu.Reposition();
			RingMenu.OnSelectEvent.AddListener( OnRingMenuSelect );
		}

		private void SetPattern( int inIndex, bool inSelect )
		{
			mSelectedPatternIndex = inIndex;

			if( inSelect )
			{
				GCR.instance.StartCoroutine( SetPatternRoutine() );

				if( mButtons != null )
				{
					RingMenu.Select( mButtons[ inIndex ].gameObject );
				}
			}

			Customizer.SetPattern( SelectedPattern.bundleID );
		}

		/// <summary>
		/// Shows the loading group while the icon loads from cache and hides it again afterwards;
		/// the texture is only replaced when loading returned a texture.
		/// </summary>
		private IEnumerator SetPatternRoutine()
		{
			if( mSelectedPatternIndex >= _patterns.Count )
			{
				yield break;
			}

			Loading( true );

			Texture2D iconStore = null;
			string bundleID = _patterns[ mSelectedPatternIndex ].iconBundleID;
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

		public void RefreshPattern(AvatarPatternDef inSelectedPatternDef) {
			if( mButtons != null )
			{
				_patterns = null;
				_patterns = AvatarPatternChartData.instance.AvatarUserPatternList;

				for( int i = 0; i < _patterns.Count; i++ )
				{
					if( inSelectedPatternDef.defID == _patterns[ i ].defID )
					{
						SetPattern( i, true );
						break;
					}
				}
			}
		}


		public override void BtnClicked( int inIndex )
		{
			base.BtnClicked( inIndex );

			SetPattern( inIndex, true );
		}

		/// <summary>
		/// Ring selection already moved the indicator, so the button is not selected again.
		/// </summary>
		void OnRingMenuSelect( GameObject selected )
		{
			UIColorWheelButtonBase button = selected.GetComponent<UIColorWheelButtonBase>();
			if( button )
			{
				SetPattern( button.Index, false );
			}
		}

		public override void Next()
		{
			base.Next();

			int index = mSelectedPatternIndex + 1;
			if( index >= _patterns.Count )
			{
				index = 0;
			}

			SetPattern( index, true );
		}

		public override void Previous()
		{
			base.Previous();

			int index = mSelectedPatternIndex - 1;
			if( index < 0 )
			{
				index = _patterns.Count - 1;
			}

			SetPattern( index, true );
		}
	}
}
