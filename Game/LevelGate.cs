using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An exit of a level: walking into it takes the local player to toLevelID (a plain or effect
/// teleport), to a random world level, or opens the world map. A secret-area gate only lets
/// through players whose current avatar is one of secretAvatarIds; for the others an obstacle
/// gate stays solid and its button offers the avatars they could get.
/// </summary>
public class LevelGate : ManagedBehaviour
{
	public LevelGateType type = LevelGateType.Teleport;
	public LevelSecretAreaType secretAreaType = LevelSecretAreaType.StandardExit;
	[RootSelector("Level", "LevelChartData")]
	public string toLevelID;
	public List<string> secretAvatarIds = new List<string>();
	public Collider obstacleCollider;

	public override void MStart()
	{
		base.MStart();
		UpdateObstacle();
	}

	/// <summary>
	/// The local player's current avatar is one of the gate's avatars (any gate without a list
	/// lets everyone through).
	/// </summary>
	public bool IsLocalAValidSecretAvatar()
	{
		if (secretAvatarIds == null || secretAvatarIds.Count == 0)
		{
			return true;
		}
		AvatarInfo current = UserInfo.Me != null ? UserInfo.Me.CurrentAvInfo : null;
		return current != null && secretAvatarIds.Contains(current.defID);
	}

	/// <summary>
	/// The gate's avatars that the player could still get: ones that exist, are not hidden and
	/// are not owned yet.
	/// </summary>
	public List<string> GetSecretAvatarIDs()
	{
		List<string> result = new List<string>();
		for (int i = 0; i < secretAvatarIds.Count; i++)
		{
			AvatarDef def = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(secretAvatarIds[i], true);
			if (def == null || !def.IsAvailableToBuy)
			{
				continue;
			}
			if (UserInfo.Me != null && UserInfo.Me.HasAvatarOfAnyType(new List<string> { def.defID }))
			{
				continue;
			}
			result.Add(def.defID);
		}
		return result;
	}

	public void LoadLevel()
	{
		switch (type)
		{
			case LevelGateType.OpenMap:
				AJPWWindowManager.OpenWindow<UI_Window_Map3D>("UI_Window_Map3D", inMap => inMap.Setup());
				return;
			case LevelGateType.RandomTopLevel:
				{
					List<LevelDef> worlds = new List<LevelDef>();
					foreach (LevelDef def in ChartDataObject<LevelDef, LevelChartData>.instance.defList)
					{
						if (def.levelType == ELevelType.WORLD && (RoomManager.instance == null || def != RoomManager.instance.CurrentLevelDef))
						{
							worlds.Add(def);
						}
					}
					if (worlds.Count > 0)
					{
						GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel(worlds[Random.Range(0, worlds.Count)].defID));
					}
					return;
				}
		}
		if (BaseDef.isValidDefID(toLevelID) && RoomManager.instance != null)
		{
			GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel(toLevelID));
		}
	}

	private void UpdateObstacle()
	{
		if (obstacleCollider != null)
		{
			obstacleCollider.enabled = type == LevelGateType.SecretAreaObstacle && !IsLocalAValidSecretAvatar();
		}
	}

	private void OnTriggerEnter(Collider inOther)
	{
		if (Avatar_Local.instance == null || inOther == null || inOther.gameObject != Avatar_Local.instance.gameObject)
		{
			return;
		}
		UpdateObstacle();
		switch (type)
		{
			case LevelGateType.SecretAreaTeleport:
			case LevelGateType.SecretAreaObstacle:
				if (IsLocalAValidSecretAvatar())
				{
					LoadLevel();
				}
				break;
			default:
				LoadLevel();
				break;
		}
	}
}
