/*
 * Holds a player prefab, a parent transform and two labels; SpawnPlayer copies the prefab once and
 * keeps the copy in _spawnedPlayer.
 */
using FENSANOR.NGUI;

/// <summary>
/// Spawns an avatar under the given parent with an identity local transform.
/// </summary>
[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_AccessorySetup : ManagedBehaviour
{
	public ActorMesh playerPrefab;
	public UnityEngine.Transform playerParent;
	public UILabel labelItemName;
	public UILabel labelAvatarType;

	/// <summary>
	/// Only SpawnPlayer assigns this, so it stays null until that method runs.
	/// </summary>
	ActorMesh _spawnedPlayer;

	public override void MStart()
	{
		base.MStart();
	}

	void SpawnPlayer()
	{
		_spawnedPlayer = Instantiate(playerPrefab) as ActorMesh;
		_spawnedPlayer.transform.parent = playerParent;
		// Assigning the parent keeps the world pose, so the local values are reset after it to
		// make the copy match the parent's origin.
		_spawnedPlayer.transform.localPosition = CoreSharedUtils.Zero;
		_spawnedPlayer.transform.localRotation = CoreSharedUtils.Identity;
		_spawnedPlayer.transform.localScale = CoreSharedUtils.One;
	}

	public void BtnClicked_NextAvatar()
	{
	}

	public void BtnClicked_PrevAvatar()
	{
	}

	public void BtnClicked_NextItem()
    {

    }
	public void BtnClicked_PrevItem()
	{

	}

	public void BtnClicked_SaveItem()
	{

	}
}
