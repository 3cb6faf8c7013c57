using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FENSANOR.NGUI
{
	/// <summary>
	/// A ring wheel of the avatar customizer over one chart list (eyes, patterns): one button a def,
	/// the selected def's icon, next and previous; the subclass names the list, the avatar's current
	/// def and how a def is put on the avatar.
	/// </summary>
	public abstract class UIDefWheel<TDef> : UIObjectWheel where TDef : BundledDef
	{
		/// <summary>The chart list the wheel offers.</summary>
		protected abstract List<TDef> DefList { get; }

		/// <summary>The def the avatar wears now.</summary>
		protected abstract TDef AvatarDef { get; }

		/// <summary>The bundle of the def's button icon.</summary>
		protected abstract string IconBundleID( TDef inDef );

		/// <summary>Puts the chosen def on the avatar.</summary>
		protected abstract void Apply( TDef inDef );

		private List<TDef> _defs;

		private UI_Btn_RingMenu[] 		mButtons;
		private int 					mSelectedIndex;


		/// <summary>
		/// The def list is fetched lazily, as in the colour wheel; before the buttons exist the
		/// setter stores only the index.
		/// </summary>
		protected TDef Selected
		{
			get
			{
				if( _defs == null )
				{
					_defs = DefList;
				}
				return _defs[ mSelectedIndex ];
			}

			set
			{
				if( _defs == null )
				{
					_defs = DefList;
				}
				for( int i = 0; i < _defs.Count; i++ )
				{
					if( _defs[ i ] == value )
					{
						if( mButtons == null )
						{
							mSelectedIndex = i;
						}
						else
						{
							SetDef( i, true );
						}
					}
				}
			}
		}


		/// <summary>
		/// Selects the avatar's current def before the buttons exist, so only the icon and avatar
		/// update; a button is selected when it is created. With no match, index 0 or the previous
		/// index stays.
		/// </summary>
		public override void SetupWheel()
		{
			base.SetupWheel();


			if( _defs == null )
			{
				_defs = DefList;
			}
			TDef selected = AvatarDef;
			for( int i = 0; i < _defs.Count; i++ )
			{
				if( _defs[ i ] == selected )
				{
					mSelectedIndex = i;
					break;
				}
			}

			SetDef( mSelectedIndex, true );

			mButtons = new UI_Btn_RingMenu[ _defs.Count ];
			for( int i = 0; i < _defs.Count; i++ )
			{
				UI_Btn_RingMenu button = SharedUtils.Instance( ButtonTemplate ) as UI_Btn_RingMenu;
				button.Setup( this, IconBundleID( _defs[ i ] ), i );
				mButtons[i] = button;
				RingMenu.Add( button.gameObject, true );

				if( Selected == _defs[ i ] )
				{
					RingMenu.Select( button.gameObject );
				}
			}

			RingMenu.Reposition();
			RingMenu.OnSelectEvent.AddListener( OnRingMenuSelect );
		}

		private void SetDef( int inIndex, bool inSelect )
		{
			mSelectedIndex = inIndex;
			GCR.instance.StartCoroutine( SetDefRoutine() );

			if( inSelect )
			{
				if( mButtons != null )
				{
					RingMenu.Select( mButtons[ inIndex ].gameObject );
				}
			}

			Apply( Selected );
		}

		/// <summary>
		/// Shows the loading group while the icon loads from cache and hides it again afterwards;
		/// the texture is only replaced when loading returned a texture.
		/// </summary>
		private IEnumerator SetDefRoutine()
		{
			if( mSelectedIndex >= _defs.Count )
			{
				yield break;
			}

			Loading( true );

			Texture2D iconStore = null;
			string bundleID = IconBundleID( _defs[ mSelectedIndex ] );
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

		protected void Refresh(TDef inSelectedDef) {
			if( mButtons != null )
			{
				_defs = null;
				_defs = DefList;

				for( int i = 0; i < _defs.Count; i++ )
				{
					if( inSelectedDef.defID == _defs[ i ].defID )
					{
						SetDef( i, true );
						break;
					}
				}
			}
		}


		public override void BtnClicked( int inIndex )
		{
			base.BtnClicked( inIndex );

			SetDef( inIndex, true );
		}

		/// <summary>
		/// Ring selection already moved the indicator, so the button is not selected again.
		/// </summary>
		void OnRingMenuSelect( GameObject selected )
		{
			UIColorWheelButtonBase button = selected.GetComponent<UIColorWheelButtonBase>();
			if( button )
			{
				SetDef( button.Index, false );
			}
		}

		public override void Next()
		{
			base.Next();

			int index = mSelectedIndex + 1;
			if( index >= _defs.Count )
			{
				index = 0;
			}

			SetDef( index, true );
		}

		public override void Previous()
		{
			base.Previous();

			int index = mSelectedIndex - 1;
			if( index < 0 )
			{
				index = _defs.Count - 1;
			}

			SetDef( index, true );
		}
	}
}
