/*
 * Window that shows the splash texture from EBookSplashInfo and closes on the close button. The
 * static instance points at the live window from MStart until MOnDestroy clears it, so it is null
 * before the window has started.
 */
using UnityEngine;
using DG.Tweening;
using FENSANOR.NGUI;

public class UI_EBookSplash : AJPWWindow
{
   public UITexture imageSplash;
   public TweenPosition tweenPos;

   public class EBookSplashInfo
   {
	   public Texture splash;
       public MiniGameDef ebookDef;
   }
   
   public static UI_EBookSplash instance = null;

   public override void MStart()
	{
		base.MStart ();
		
		instance = this;
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		
		instance = null;
	}

   public void Setup(EBookSplashInfo inInfo, Transform buttonLoc)
   {
	   imageSplash.mainTexture = inInfo.splash;
   }

    public void BtnClicked_EBook()
    {
    }

	public void BtnClicked_Close()
	{
		Close(true);
	}
}
