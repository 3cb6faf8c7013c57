/*
 * Places a mini-game UI prefab at this spot once its unlock level is available. MStart hides the
 * activeWhenNotAvailable objects and runs Setup on GCR.instance. Setup waits for den customizing
 * to end and for the HUD to exist. It then either turns this object off and shows
 * activeWhenNotAvailable, or loads the cached prefab, parents a clone under this object, and hands
 * the clone activationDistanace and this splash.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class MiniGameSplash : ManagedBehaviour
{
	public Transform returnSpawnPoint;
	public GameObject[] activeWhenNotAvailable;

	[RootSelector("MiniGame ID", "MiniGameChartData")]
	public string miniGameID = "PillBugs";

	public float activationDistanace = 15;

	public override void MStart()
	{
		 base.MStart ();

		SetNotAvailable( false );
		// Runs on GCR.instance rather than on this behaviour because Setup may turn this object
		// off, and in Unity deactivating a GameObject stops the coroutines its own behaviours
		// started.
		GCR.instance.StartCoroutine( Setup() );
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireSphere( gameObject.transform.position, 0.5f );
	}

    private System.Collections.IEnumerator Setup()
    {
		while(DenManager.instance != null && DenManager.instance.isCustomizing)
        {
            yield return null;
        }
		while(UI_HUD.instance == null)
        {
            yield return null;
        }

		MiniGameDef miniGameDef = MiniGameChartData.GetDefWithDefID(miniGameID);
		LevelDef unlockLevelDef = LevelChartData.GetDefWithDefID(miniGameDef.levelRef);

		// A level def that is not found (null) counts as unavailable, the same as one whose
		// IsAvailable is false.
		bool levelAvailable = unlockLevelDef != null && unlockLevelDef.IsAvailable;
		CoreSharedUtils.SetActive( gameObject, levelAvailable );
		if( !levelAvailable )
		{
			SetNotAvailable( true );
			yield break;
		}

		// The StartCoroutine call below runs on this behaviour, and Unity needs the object active
		// in the hierarchy for that, so wait here first.
		while(!gameObject.activeInHierarchy)
        {
			yield return null;
		} 

		bool miniGameFound = false;
		for(int ii = 0; ii < gameObject.transform.childCount; ii++)
		{
			Transform iChild = gameObject.transform.GetChild(ii);
			// Clones are renamed to miniGameID below, so a child with that name means a clone is
			// already in place and none is added.
			if( iChild.gameObject.name == miniGameID )
			{
				miniGameFound = true;
				break;
			}
		}

		if( miniGameFound )
			yield break;

        GameObject prefabMiniGame = null;
        string path = "/UI/PrefabMiniGame/";
        yield return StartCoroutine( ObjectCacheManager.instance.GetCachedObject<GameObject>( path, gameObject, BundleLoadType.LoadAsset, BundleQueue.Default, (GameObject loadedObj) =>
        {
            prefabMiniGame = loadedObj;
        } ) );

        if( prefabMiniGame == null ) yield break;

        GameObject miniGameClone = (GameObject)SharedUtils.Instance( prefabMiniGame, gameObject.transform.position, CoreSharedUtils.Identity );

        if( miniGameClone != null )
        {
            UI_MiniGame miniGame = miniGameClone.GetComponent<UI_MiniGame>();
            if( miniGame != null )
            {
				miniGame.gameObject.name = miniGameID;

				miniGame.transform.parent = gameObject.transform;

				miniGame.transform.localPosition = CoreSharedUtils.Zero;
				miniGame.transform.localRotation = CoreSharedUtils.Identity;
				// Shrinks the clone to 0.005 of unit scale relative to this object, after it has
				// been zeroed in position and rotation.
				miniGame.transform.localScale = CoreSharedUtils.One * 0.005f;
				
				miniGame.activationDistance = activationDistanace;

				miniGame.Setup(this);
			}
		}
	}

	private void SetNotAvailable(bool inActive)
	{
		if( activeWhenNotAvailable != null )
		{
			for( int i = 0; i < activeWhenNotAvailable.Length; i++ )
			{
				CoreSharedUtils.SetActive( activeWhenNotAvailable[i], inActive );
			}
		}
	}
}
