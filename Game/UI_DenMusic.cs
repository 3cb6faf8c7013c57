/*
 * Runs the music list panel. instance points at the panel while it is awake and enabled, and it is
 * cleared on disable or destroy, so it is null whenever the panel is off. MStart waits until the
 * end of the first frame before it repositions the grid. ClickedMusic records the chosen item,
 * which CurrentItemSelected then returns.
 */
using UnityEngine;
using System.Collections;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_DenMusic : ManagedBehaviour 
{
    public static UI_DenMusic instance;

    public UIGrid musicItemGrid;
    public UI_DenMusicItem musicItemPrefab;

    private UI_DenMusicItem currentItemSelected;
    public UI_DenMusicItem CurrentItemSelected
    {
        get { return currentItemSelected; }
    }
    public override void MAwake()
    {
        base.MAwake();

        instance = this;
    }
    public override void MOnDestroy()
    {
        base.MOnDestroy();

        instance = null;
    }
    public override void MOnEnable()
    {
        base.MOnEnable();

        instance = this;
    }
    public override void MOnDisable()
    {
        base.MOnDisable();

        instance = null;
    }

	public override void MStart()
	{
		base.MStart();

		GCR.instance.StartCoroutine(GetMusicInfo());
	}

	IEnumerator GetMusicInfo()
	{
        yield return new WaitForEndOfFrame();

		//just in case the instantiation of objects happened after the uipanel has already calaculated absolute positions.
		musicItemGrid.Reposition();
	}

    IEnumerator AddMusic()
    {
        yield return null;
    }

	public void ClickedMusic(UI_DenMusicItem inMusicItem)
    {
        currentItemSelected = inMusicItem;
    }
}
