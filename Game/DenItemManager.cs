/*
 * Places and tracks den accessories, wallpaper, flooring and assigned pets, turning local edits
 * into pending state batches and rebuilding the scene from server state messages. Local actions
 * such as spawning, rotating, removing and portal changes go through ModifyDenState or
 * ModifyPetState, which keep one pending entry per inventory ID until SendDenStateChange or
 * SendAssignedPetStateChange sends and clears the batch. Incoming den state, assigned-pet, audio,
 * recycle and trade messages update _denItems, _activePets and the wallpaper and flooring slots,
 * spawning missing objects through the SpawnDenItemInWorld coroutine. The selected item lives in
 * static fields shared with the static raycast and movement helpers. The stack distance and
 * default textures, which the movement and revert code read, are loaded by the coroutines started
 * from MStart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

public class DenItemManager : SingletonManagerBase<DenItemManager>
{
	/// <summary>
	/// Largest height above the last den-collision hit at which DenItemGetMovement still lets an
	/// item follow the touch; read from global chart data once the accessory chart data exists, and
	/// zero before that.
	/// </summary>
	public static float maxStackDistance { get; private set; }

	/// <summary>
	/// Full world point of the last den-collision hit recorded by DenItemRayAll; only its y is
	/// read, as the ground level in DenItemGetMovement.
	/// </summary>
	public static Vector3 groundHeight { get; private set; }

	/// <summary>
	/// Marker shown only while an item is selected; SetPlacementObject fits it to the selected
	/// item's box collider every frame.
	/// </summary>
	public GameObject PlacementObject;

	/// <summary>
	/// Cached on the first SetPlacementObject call that has a selection; that call returns before
	/// positioning, so the marker is fitted from the next frame.
	/// </summary>
	private Renderer _placementObjectRenderer;

	/// <summary>
	/// Tint forced onto the marker material whenever its _Color differs.
	/// </summary>
	private Color _activeColor = SharedUtils.SetColor(0f, 160f, 255f, 75f);

	[RootSelector("Default Flooring", "DenAccessoryChartData", false, false)]
	public string defaultFlooring = string.Empty;

	[RootSelector("Default Wallpaper", "DenAccessoryChartData", false, false)]
	public string defaultWallpaper = string.Empty;

	/// <summary>
	/// Default spawn orientation, a half turn about the vertical axis; also used as the yaw when an
	/// item moves from a wall onto the ground.
	/// </summary>
	public static Vector3 spawnEuler
	{
		get
		{
			return new Vector3(0f, 180f, 0f);
		}
	}

	/// <summary>
	/// Currently selected item, shared by every instance and the static helpers; changed only
	/// through SetDenItem, so canEdit stays in step.
	/// </summary>
	public static DenItem denItem { get; private set; }

	/// <summary>
	/// Pending accessory changes, at most one per inventory ID, sent and cleared by
	/// SendDenStateChange.
	/// </summary>
	private List<DenItemState> _changedStates = new List<DenItemState>();

	/// <summary>
	/// Pending pet placement changes keyed by pet inventory ID, sent and cleared by
	/// SendAssignedPetStateChange.
	/// </summary>
	private List<DenAssignedPetItemState> _changedPetStates = new List<DenAssignedPetItemState>();

	/// <summary>
	/// Set by DenItemSetCollider to the inverse of the collider state, so true while a picked-up
	/// item has its colliders off.
	/// </summary>
	public static bool isMoving { get; private set; }

	/// <summary>
	/// True exactly when denItem is non-null, recomputed on every SetDenItem call.
	/// </summary>
	public static bool canEdit { get; private set; }

	/// <summary>
	/// Non-null only while a custom wallpaper is applied; the default wallpaper is shown with this
	/// left null.
	/// </summary>
	public DenAccessoryInfo wallPaper { get; private set; }

	public Texture wallpaperTexture { get; private set; }

	/// <summary>
	/// Non-null only while a custom flooring is applied; RevertFlooring sets it back to null.
	/// </summary>
	public DenAccessoryInfo flooring { get; private set; }

	public Texture flooringTexture { get; private set; }

	public DenAudioDef denAudio { get; private set; }

	public DenAudioItemInfo denAudioItemInfo { get; private set; }

	/// <summary>
	/// Placed accessories, excluding pets; entries can be destroyed objects that compare equal to
	/// null until OnDenState strips them.
	/// </summary>
	private List<DenItem> _denItems = new List<DenItem>();

	public List<DenItem> denItems
	{
		get
		{
			return this._denItems;
		}
	}

	/// <summary>
	/// Server-confirmed pet placements keyed by pet inventory ID; OnDenAssignedPets keeps only
	/// in-use states here.
	/// </summary>
	private Dictionary<int, DenAssignedPetItemState> _assignedPetStates = new Dictionary<int, DenAssignedPetItemState>();

	public ICollection<int> AssignedPetInvIds
	{
		get
		{
			return this._assignedPetStates.Keys;
		}
	}

	public ICollection<DenAssignedPetItemState> AssignedPetStates
	{
		get
		{
			return this._assignedPetStates.Values;
		}
	}

	/// <summary>
	/// Pet actors in the den; RoomForPet compares its count against the pet cap.
	/// </summary>
	private List<Actor_Pet> _activePets = new List<Actor_Pet>();

	public List<Actor_Pet> activePets
	{
		get
		{
			return this._activePets;
		}
	}

	/// <summary>
	/// Both loops run backwards because RemoveDenItem and RemoveActivePet take entries out of the
	/// lists being walked. Each removal also records the item as not in use through ModifyDenState,
	/// so clearing builds a batch of removals for the next send. Removing a den item that carries a
	/// pet also removes that pet, and the null checks skip destroyed entries.
	/// </summary>
	public void ClearAllDenItems()
	{
		for (int i = this._denItems.Count - 1; i >= 0; i--)
		{
			if (!(this._denItems[i] == null))
			{
				this.RemoveDenItem(this._denItems[i]);
			}
		}
		for (int j = this._activePets.Count - 1; j >= 0; j--)
		{
			if (!(this._activePets[j] == null))
			{
				this.RemoveActivePet(this._activePets[j]);
			}
		}
		this.RevertFlooring();
		this.RevertWallpaper();
	}

	/// <summary>
	/// Records any custom flooring as no longer in use, then shows the default flooring built from
	/// defaultFlooring with the first color of its first color set. The default texture comes from
	/// SetupWallpaperFlooring, so until that load finishes it is still null when passed to
	/// ChangeFlooring. Leaving flooring null is what RoomInDen and the state handlers read as no
	/// custom flooring.
	/// </summary>
	public void RevertFlooring()
	{
		if (this.flooring != null)
		{
			this.ModifyDenState(this.flooring, null, false, false, -1, string.Empty);
		}
		DenAccessoryInfo denAccessoryInfo = new DenAccessoryInfo();
		DenAccessoryDef flooringDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(this.defaultFlooring, true);
		denAccessoryInfo.def = flooringDef;
		denAccessoryInfo.color1DefID = flooringDef.colorDefIDs[0][0];
		// A new info object is cached on each call; SpawnDenItemInWorld compares the flooring slot
		// against this reference, not by value.
		this._defaultFlooringInfo = denAccessoryInfo;
		DenManager.instance.ChangeFlooring(this.defaultFlooringTexture, denAccessoryInfo);
		this.flooring = null;
	}

	/// <summary>
	/// Mirror of RevertFlooring for the wallpaper slot, using defaultWallpaper and
	/// defaultWallpaperTexture.
	/// </summary>
	public void RevertWallpaper()
	{
		if (this.wallPaper != null)
		{
			this.ModifyDenState(this.wallPaper, null, false, false, -1, string.Empty);
		}
		DenAccessoryInfo denAccessoryInfo = new DenAccessoryInfo();
		DenAccessoryDef wallpaperDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(this.defaultWallpaper, true);
		denAccessoryInfo.def = wallpaperDef;
		denAccessoryInfo.color1DefID = wallpaperDef.colorDefIDs[0][0];
		this._defaultWallpaperInfo = denAccessoryInfo;
		DenManager.instance.ChangeWallpaper(this.defaultWallpaperTexture, denAccessoryInfo);
		this.wallPaper = null;
	}

	/// <summary>
	/// Null textures are ignored, so an earlier texture is kept.
	/// </summary>
	public void SetWallpaperTexture(Texture inTexture)
	{
		if (inTexture == null)
		{
			return;
		}
		this.wallpaperTexture = inTexture;
	}

	public void SetFlooringTexture(Texture inTexture)
	{
		if (inTexture == null)
		{
			return;
		}
		this.flooringTexture = inTexture;
	}

	/// <summary>
	/// Drops any pending change for the recycled accessory, then undoes it in the scene: wallpaper
	/// or flooring revert to their defaults, and otherwise the first placed item with that
	/// inventory ID is destroyed. That destroyed item stays in _denItems until OnDenState strips
	/// null entries, and no change is queued for it because Destroy is called directly after the
	/// pending entry was removed.
	/// </summary>
	public void RecycleDenAccessory(int inInvId)
	{
		if (DenItemManager.instance != null)
		{
			DenAccessoryInfo denAccessoryByInvId = UserInfo.Me.User.GetDenAccessoryByInvId(inInvId);
			this.RemoveFromStateChange(denAccessoryByInvId);
			if (this.wallPaper != null && this.wallPaper.invId == denAccessoryByInvId.invId)
			{
				this.RevertWallpaper();
			}
			else if (this.flooring != null && this.flooring.invId == denAccessoryByInvId.invId)
			{
				this.RevertFlooring();
			}
			else
			{
				for (int i = 0; i < this._denItems.Count; i++)
				{
					DenItem denItem = this._denItems[i];
					if (denItem.denAccessoryInfo.invId == denAccessoryByInvId.invId)
					{
						UnityEngine.Object.Destroy(denItem.gameObject);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Finds the pending pet entry by pet inventory ID and overwrites its pose and use flag in
	/// place, or appends a new one, then broadcasts OnDenModified.
	/// </summary>
	private void ModifyPetState(DenItem inDenItem, bool inUse)
	{
		DenAssignedPetItemState denAssignedPetItemState = null;
		Vector3 position = inDenItem.gameObject.transform.position;
		Vector3 eulerAngles = inDenItem.gameObject.transform.eulerAngles;
		for (int i = 0; i < this._changedPetStates.Count; i++)
		{
			if (this._changedPetStates[i].petInfo.invId == inDenItem.petInfo.invId)
			{
				denAssignedPetItemState = this._changedPetStates[i];
				denAssignedPetItemState.position = position;
				denAssignedPetItemState.rotation = eulerAngles;
				denAssignedPetItemState.inUse = inUse;
				break;
			}
		}
		if (denAssignedPetItemState == null)
		{
			denAssignedPetItemState = new DenAssignedPetItemState(inDenItem.petInfo.invId, inUse, inDenItem.petInfo, position, eulerAngles);
			this._changedPetStates.Add(denAssignedPetItemState);
		}
		CoreMessageManager.SendMessageOld("OnDenModified", new object[0]);
	}

	/// <summary>
	/// Queues the current pose and use flag of an accessory in _changedStates, keyed by inventory
	/// ID, and broadcasts OnDenModified. When inDenItem is null the pose stays zero, as for
	/// wallpaper and flooring. A den item holding a pet also updates the pet batch, so one call may
	/// broadcast twice. With a null inInfo only the pet and portal steps run.
	/// </summary>
	public void ModifyDenState(DenAccessoryInfo inInfo, DenItem inDenItem, bool inUse, bool inFromDenState, int inPortalInvID = -1, string inPortalUserName = "")
	{
		DenItemState denItemState = null;
		Vector3 position = CoreSharedUtils.Zero;
		Vector3 eulerAngles = CoreSharedUtils.Zero;
		if (inDenItem != null)
		{
			position = inDenItem.gameObject.transform.position;
			eulerAngles = inDenItem.gameObject.transform.eulerAngles;
		}
		if (inDenItem != null && inDenItem.petInfo != null)
		{
			this.ModifyPetState(inDenItem, inUse);
		}
		// Portal owner: an explicit inPortalInvID other than -1 wins, otherwise the accessory's
		// stored value is used.
		int portalDbUserId = -1;
		if (inPortalInvID != -1)
		{
			portalDbUserId = inPortalInvID;
		}
		else if (inInfo != null)
		{
			portalDbUserId = inInfo.portalDbUserId;
		}
		// Portal name follows the same rule: a non-empty argument wins over the accessory's stored
		// name.
		string portalUsername = string.Empty;
		if (inPortalUserName.Length > 0)
		{
			portalUsername = inPortalUserName;
		}
		else if (inInfo != null)
		{
			portalUsername = inInfo.portalUsername;
		}
		// Removing an item, or passing the literal string "null", clears the portal to ID 0 and an
		// empty name. SetPortal passes that string when no buddy is given: its ID of -1 first
		// falls back to the stored ID, and this step then zeroes it.
		if (!inUse || inPortalUserName == "null")
		{
			portalDbUserId = 0;
			portalUsername = string.Empty;
		}
		// Writes the resolved portal back to the item's info and refreshes its label, so the scene
		// shows the new portal before the batch is sent.
		if (inDenItem != null && portalUsername != null)
		{
			if (inDenItem.denAccessoryInfo != null)
			{
				inDenItem.denAccessoryInfo.portalUsername = portalUsername;
				inDenItem.denAccessoryInfo.portalDbUserId = portalDbUserId;
			}
			if (inDenItem.portal != null)
			{
				inDenItem.portal.SetPortalName();
			}
		}
		// Updating in place keeps one entry per inventory ID, so many edits of one item send only
		// its latest pose.
		for (int i = 0; i < this._changedStates.Count; i++)
		{
			if (inInfo != null)
			{
				if (this._changedStates[i].invID == inInfo.invId)
				{
					denItemState = this._changedStates[i];
					denItemState.position = position;
					denItemState.rotation = eulerAngles;
					denItemState.inUse = inUse;
					denItemState.portalDbUserId = portalDbUserId;
					denItemState.portalUsername = portalUsername;
					break;
				}
			}
		}
		// A new entry copies the definition and all four color IDs from the info, so the first
		// change of an item carries its full appearance.
		if (denItemState == null && inInfo != null)
		{
			denItemState = new DenItemState(inInfo.invId, inUse, inInfo.def.defID, inInfo.color1DefID, inInfo.color2DefID, inInfo.color3DefID, inInfo.color4DefID, position, eulerAngles, portalDbUserId, portalUsername);
			this._changedStates.Add(denItemState);
		}
		CoreMessageManager.SendMessageOld("OnDenModified", new object[0]);
	}

	/// <summary>
	/// Removes pending entries whose inventory ID matches inInfo, so an earlier pending change for
	/// an item being reverted or dropped is discarded.
	/// </summary>
	public void RemoveFromStateChange(DenAccessoryInfo inInfo)
	{
		for (int i = 0; i < this._changedStates.Count; i++)
		{
			if (this._changedStates[i].invID == inInfo.invId)
			{
				this._changedStates.Remove(this._changedStates[i]);
			}
		}
	}

	/// <summary>
	/// Sends nothing when the batch is empty; otherwise the request is made with the list, and the
	/// list is then emptied for the next batch. SetPortal calls this right after queuing, so portal
	/// changes go out at once.
	/// </summary>
	public void SendDenStateChange()
	{
		if (this._changedStates.Count > 0)
		{
			DenXtHandler.RequestDenStateChanges(this._changedStates);
			this._changedStates.Clear();
		}
	}

	/// <summary>
	/// Same pattern as SendDenStateChange for the pet batch.
	/// </summary>
	public void SendAssignedPetStateChange()
	{
		if (this._changedPetStates.Count > 0)
		{
			DenXtHandler.RequestPetAssign(this._changedPetStates);
			this._changedPetStates.Clear();
		}
	}

	/// <summary>
	/// On a state error, destroys every placed item and drops the pending batch, then rebuilds from
	/// the server's list. Because the entries are removed and not only destroyed, OnDenState finds
	/// no match and respawns every in-use item.
	/// </summary>
	public void OnDenStateError_External(DenStateErrorMessage inMessage)
	{
		for (int i = this._denItems.Count - 1; i >= 0; i--)
		{
			if (!(this._denItems[i] == null))
			{
				UnityEngine.Object.Destroy(this._denItems[i].gameObject);
				this._denItems.RemoveAt(i);
			}
		}
		this._changedStates.Clear();
		this.OnDenState(inMessage.StateList);
	}

	public void OnDenState_External(DenStateMessage inMessage)
	{
		this.OnDenState(inMessage.StateList);
	}

	/// <summary>
	/// Applies a server state list. Destroyed items, which compare equal to null, are removed first
	/// so matching sees only live objects. Each state is matched by inventory ID against the
	/// wallpaper slot, then flooring, then placed items: a not-in-use state reverts or destroys the
	/// match, and an in-use one moves it. An in-use state with no placed match, including one for
	/// the current wallpaper or flooring, falls to the spawn branch, which reapplies that texture;
	/// these spawns pass inFromDenState, so they are not selected.
	/// </summary>
	private void OnDenState(List<DenItemState> stateList)
	{
		for (int i = this._denItems.Count - 1; i >= 0; i--)
		{
			if (this._denItems[i] == null)
			{
				this._denItems.RemoveAt(i);
			}
		}
		if (stateList != null)
		{
			for (int j = 0; j < stateList.Count; j++)
			{
				DenItemState denItemState = stateList[j];
				Vector3 pos = denItemState.position;
				Vector3 rot = denItemState.rotation;
				DenItem denItem = null;
				if (this.wallPaper != null && denItemState.invID == this.wallPaper.invId)
				{
					if (!denItemState.inUse)
					{
						this.RevertWallpaper();
					}
				}
				else if (this.flooring != null && denItemState.invID == this.flooring.invId)
				{
					if (!denItemState.inUse)
					{
						this.RevertFlooring();
					}
				}
				else
				{
					for (int k = 0; k < this._denItems.Count; k++)
					{
						if (this._denItems[k].denAccessoryInfo != null)
						{
							if (denItemState.invID == this._denItems[k].denAccessoryInfo.invId)
							{
								denItem = this._denItems[k];
								if (!denItemState.inUse)
								{
									UnityEngine.Object.Destroy(denItem.gameObject);
								}
								else
								{
									denItem.transform.position = pos;
									denItem.transform.eulerAngles = rot;
								}
								break;
							}
						}
					}
				}
				// For a matched item with a portal, the server's portal owner and name replace the
				// local ones and the label is refreshed.
				if (denItem != null)
				{
					if (denItem.portal != null && denItem.denAccessoryInfo != null)
					{
						if (denItem.denAccessoryInfo != null)
						{
							denItem.denAccessoryInfo.portalDbUserId = denItemState.portalDbUserId;
							denItem.denAccessoryInfo.portalUsername = denItemState.portalUsername;
						}
						denItem.portal.SetPortalName();
					}
				}
				else if (denItemState.inUse)
				{
					// Rebuilds the accessory info from the state, since no local object exists,
					// and spawns it at the stored pose without camera placement.
					DenAccessoryDef denAccessoryDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(denItemState.defID, true);
					DenAccessoryInfo denAccessoryInfo = new DenAccessoryInfo();
					denAccessoryInfo.invId = denItemState.invID;
					denAccessoryInfo.def = denAccessoryDef;
					denAccessoryInfo.color1DefID = denItemState.color1DefID;
					denAccessoryInfo.color2DefID = denItemState.color2DefID;
					denAccessoryInfo.color3DefID = denItemState.color3DefID;
					denAccessoryInfo.color4DefID = denItemState.color4DefID;
					denAccessoryInfo.portalDbUserId = denItemState.portalDbUserId;
					denAccessoryInfo.portalUsername = denItemState.portalUsername;
					base.StartCoroutine(this.SpawnDenItemInWorld(denAccessoryInfo, pos, rot, false, false, false, true));
				}
			}
		}
	}

	public void OnDenAssignedPets_External(DenAssignedPetsMessage inMsg)
	{
		this.OnDenAssignedPets(inMsg);
	}

	/// <summary>
	/// Merges the message into _assignedPetStates: in-use states update an existing entry through
	/// Update or are added, and others remove their entry, with a missing key ignored by
	/// Dictionary.Remove. The scene is then brought into line with the merged map.
	/// </summary>
	public void OnDenAssignedPets(DenAssignedPetsMessage inMsg)
	{
		foreach (DenAssignedPetItemState state in inMsg.States)
		{
			if (state.inUse)
			{
				DenAssignedPetItemState existingState;
				if (this._assignedPetStates.TryGetValue(state.invId, out existingState))
				{
					existingState.Update(state);
				}
				else
				{
					this._assignedPetStates[state.invId] = state;
				}
			}
			else
			{
				this._assignedPetStates.Remove(state.invId);
			}
		}
		this.SpawnPetsInDen();
	}

	/// <summary>
	/// First removes active pets whose inventory ID is no longer assigned; the index steps back
	/// after each removal because RemoveActivePet shortens the list. Then, for each assigned state,
	/// a pet already present has its parent den item moved to the stored pose. A pet with no parent
	/// den item found is spawned with inFromDenState false, so the new pet item also becomes the
	/// selection.
	/// </summary>
	private void SpawnPetsInDen()
	{
		for (int i = 0; i < this._activePets.Count; i++)
		{
			Actor_Pet pet = this._activePets[i];
			if (!this.AssignedPetInvIds.Contains(pet.info.invId))
			{
				this.RemoveActivePet(pet);
				i--;
			}
		}
		foreach (DenAssignedPetItemState petState in this.AssignedPetStates)
		{
			PetInfo petInfo = petState.petInfo;
			DenItem denItem = null;
			Vector3 pos = petState.position;
			Vector3 rot = petState.rotation;
			for (int j = 0; j < this._activePets.Count; j++)
			{
				if (!(this._activePets[j] == null))
				{
					if (this._activePets[j].petInfo != null)
					{
						if (this._activePets[j].petInfo.invId == petInfo.invId)
						{
							// The pet's pose is kept on its parent den item, so the parent is
							// moved rather than the actor.
							denItem = this._activePets[j].transform.parent.GetComponent<DenItem>();
							if (!(denItem == null))
							{
								if (!petState.inUse)
								{
									UnityEngine.Object.Destroy(denItem.gameObject);
								}
								else
								{
									denItem.transform.position = pos;
									denItem.transform.eulerAngles = rot;
								}
							}
						}
					}
				}
			}
			if (denItem == null && petState.inUse)
			{
				base.StartCoroutine(this.SpawnDenItemInWorld(petInfo, petState.position, petState.rotation, false, false, false, false));
			}
		}
	}

	/// <summary>
	/// Ignores null and duplicate actors.
	/// </summary>
	public void AddActivePet(Actor_Pet inActorPet)
	{
		if (inActorPet == null)
		{
			return;
		}
		if (!this._activePets.Contains(inActorPet))
		{
			this._activePets.Add(inActorPet);
		}
	}

	/// <summary>
	/// Removes the first active pet with the given inventory ID, if any.
	/// </summary>
	public void RemoveActivePet(int inInvId)
	{
		for (int i = 0; i < this._activePets.Count; i++)
		{
			if (this._activePets[i].petInfo.invId == inInvId)
			{
				this.RemoveActivePet(this._activePets[i]);
				break;
			}
		}
	}

	/// <summary>
	/// The actor leaves _activePets before its parent den item is removed; RemoveDenItem then calls
	/// RemoveActivePet by inventory ID, which finds nothing, so the two methods do not keep calling
	/// each other. Removing the parent also queues a not-in-use pet state.
	/// </summary>
	public void RemoveActivePet(Actor_Pet inActorPet)
	{
		this._activePets.Remove(inActorPet);
		if (inActorPet != null)
		{
			if (inActorPet.transform.parent != null)
			{
				DenItem denItem = inActorPet.transform.parent.GetComponent<DenItem>();
				if (denItem != null)
				{
					this.RemoveDenItem(denItem);
				}
			}
			if (inActorPet != null)
			{
				UnityEngine.Object.Destroy(inActorPet.gameObject);
			}
		}
	}

	public bool PetExistsInWorld(int inInvID)
	{
		for (int i = 0; i < this.activePets.Count; i++)
		{
			if (inInvID == this.activePets[i].petInfo.invId)
			{
				return true;
			}
		}
		return false;
	}

	public void RemovePetFromWorld(UI_DenPet inDenPet)
	{
		this.RemovePetFromWorld(inDenPet.petInfo.invId);
	}

	/// <summary>
	/// Removes matching active pets through RemoveActivePet, which also removes their den items.
	/// </summary>
	public void RemovePetFromWorld(int inInvID)
	{
		for (int i = 0; i < this.activePets.Count; i++)
		{
			Actor_Pet pet = this.activePets[i];
			if (!(pet == null))
			{
				if (inInvID == pet.petInfo.invId)
				{
					this.RemoveActivePet(pet);
				}
			}
		}
	}

	public void OnDenAudioSwitched_External(DenAudioSwitchMessage inMsg)
	{
		this.OnDenAudioSwitched(inMsg);
	}

	/// <summary>
	/// A server value of "0" is replaced by a fixed audio definition ID before lookup. The
	/// definition is looked up and SetDenMusic called only when the ID differs from the current
	/// one, so repeated messages for the same track do nothing.
	/// </summary>
	public void OnDenAudioSwitched(DenAudioSwitchMessage inMsg)
	{
		string text = inMsg.AudioDefID;
		if (text == "0")
		{
			text = "30775";
		}
		if (this.denAudio == null || text != this.denAudio.defID)
		{
			this.denAudio = ChartDataObject<DenAudioDef, DenAudioChartData>.GetDefWithDefID(text, true);
			DenMusicSwitcher.SetDenMusic(text);
		}
	}

	/// <summary>
	/// Applies a music choice locally and on the server. One fixed definition ID with no owned
	/// audio info is sent as inventory ID 0; any other choice sends the owned item's inventory ID.
	/// </summary>
	public void SetDenAudio(UI_DenMusicItem inMusicItem)
	{
		this.denAudio = inMusicItem.denAudioDef;
		if (this.denAudio.defID == "30209" && inMusicItem.denAudioInfo == null)
		{
			DenXtHandler.SetDenAudio(0);
		}
		else
		{
			DenXtHandler.SetDenAudio(inMusicItem.denAudioInfo.invId);
		}
		DenMusicSwitcher.SetDenMusic(inMusicItem.denAudioDef.defID);
		this.denAudioItemInfo = inMusicItem.denAudioInfo;
	}

	/// <summary>
	/// Resets the selection and pending batches before subscribing, then defers chart-dependent
	/// setup to DelayedStart.
	/// </summary>
	public override void MStart()
	{
		base.MStart();
		this.Cleanup();
		this.SubscribeEvents();
		base.StartCoroutine(this.DelayedStart());
	}

	/// <summary>
	/// Polls one frame at a time until the accessory chart data exists, since the stack distance
	/// and default definitions are read from chart data; the two setup coroutines then run side by
	/// side.
	/// </summary>
	private IEnumerator DelayedStart()
	{
		while (ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.instance == null)
		{
			yield return null;
		}
		DenItemManager.maxStackDistance = GlobalChartData.GetFloatWithDefID("29595", 0f);
		base.StartCoroutine(this.SetupWallpaperFlooring());
		base.StartCoroutine(this.SetupUISelections());
		yield break;
	}

	/// <summary>
	/// Loads the default flooring texture and then the default wallpaper texture from each
	/// definition's bundle path, waiting for each load in turn; RevertFlooring and RevertWallpaper
	/// pass these textures on.
	/// </summary>
	private IEnumerator SetupWallpaperFlooring()
	{
		DenAccessoryDef flooringDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(this.defaultFlooring, true);
		string flooringPath = flooringDef.fullBundleID + "/Model/";
		yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture>(flooringPath, base.gameObject, BundleLoadType.LoadAsset, BundleQueue.DenItemMesh, delegate(Texture loadedTexture)
		{
			this.defaultFlooringTexture = loadedTexture;
		}, AssetQualityLevel.None, string.Empty));
		DenAccessoryDef wallpaperDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(this.defaultWallpaper, true);
		string wallpaperPath = wallpaperDef.fullBundleID + "/Model/";
		yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture>(wallpaperPath, base.gameObject, BundleLoadType.LoadAsset, BundleQueue.DenItemMesh, delegate(Texture loadedTexture)
		{
			this.defaultWallpaperTexture = loadedTexture;
		}, AssetQualityLevel.None, string.Empty));
		yield break;
	}

	public void External_SetupUISelections()
	{
		base.StartCoroutine(this.SetupUISelections());
	}

	/// <summary>
	/// Waits for three end-of-frame points and then until the customize UI exists, before asking it
	/// to repopulate its accessory list; several events restart this same sequence.
	/// </summary>
	private IEnumerator SetupUISelections()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		while (UI_DenCustomize.instance == null)
		{
			yield return null;
		}
		UI_DenCustomize.instance.External_PopulateAccessoriesUI();
		yield break;
	}

	/// <summary>
	/// Subscribes to taps on nothing, all gift popups closing, trade completion and den item
	/// recycling; UnsubscribeEvents must remove the same four.
	/// </summary>
	private void SubscribeEvents()
	{
		if (TouchManager.instance != null)
		{
			TouchManager.instance.OnTapNothing += this.On_TappedNothing;
		}
		UI_Popup_Gift.AllPopupGiftsClosed += this.OnAllPopupGiftClosed;
		CoreMessageManager.AddListener("Network.tc", new Action<Message>(this.OnTradeComplete), string.Empty);
		CoreMessageManager.AddListener<DenItemRecycleMessage>("Network.dir", new Action<DenItemRecycleMessage>(this.OnDenItemRecycle), string.Empty);
	}

	private void OnAllPopupGiftClosed()
	{
		base.StartCoroutine(this.SetupUISelections());
	}

	private void OnDenItemRecycle(DenItemRecycleMessage inMsg)
	{
		base.StartCoroutine(this.OnRecycleCoroutine());
	}

	/// <summary>
	/// Waits three frames, then clears the selection unless its accessory inventory ID is still in
	/// the user's accessory list. With an empty list the loop never runs and the selection is
	/// cleared; with no selected accessory the coroutine stops at the first non-null entry without
	/// clearing.
	/// </summary>
	private IEnumerator OnRecycleCoroutine()
	{
		yield return null;
		yield return null;
		yield return null;
		bool resetItem = true;
		for (int i = 0; i < UserInfo.Me.User.denAccessories.Count; i++)
		{
			DenAccessoryInfo denAccessoryInfo = UserInfo.Me.User.denAccessories[i];
			if (denAccessoryInfo == null)
			{
				continue;
			}
			if (DenItemManager.denItem == null || DenItemManager.denItem.denAccessoryInfo == null)
			{
				yield break;
			}
			if (DenItemManager.denItem.denAccessoryInfo.invId == denAccessoryInfo.invId)
			{
				resetItem = false;
				break;
			}
		}
		if (resetItem)
		{
			DenItemManager.ResetDenItem();
		}
		yield break;
	}

	/// <summary>
	/// Only in the user's own den: drops anything no longer owned after a trade, closes the
	/// customize window if it is open, and repopulates the accessory UI.
	/// </summary>
	private void OnTradeComplete(Message inMessage)
	{
		if (DenManager.MyDen)
		{
			this.VerifyItemsInDen();
			if (UI_DenCustomize.instance != null && UI_DenCustomize.instance.IsOpen)
			{
				AJPWWindowManager.CloseWindow("UI_Window_DenCustomize", true);
			}
			base.StartCoroutine(this.SetupUISelections());
		}
	}

	/// <summary>
	/// Each unowned item has its pending change dropped before it is reverted or removed, so the
	/// batch then holds the removal rather than the old placement. Placed items are walked
	/// backwards because RemoveDenItem takes them out of _denItems.
	/// </summary>
	private void VerifyItemsInDen()
	{
		List<DenAccessoryInfo> denAccessories = UserInfo.Me.User.denAccessories;
		if (this.wallPaper != null && !this.ItemIsOwned(denAccessories, this.wallPaper))
		{
			this.RemoveFromStateChange(this.wallPaper);
			this.RevertWallpaper();
		}
		if (this.flooring != null && !this.ItemIsOwned(denAccessories, this.flooring))
		{
			this.RemoveFromStateChange(this.flooring);
			this.RevertFlooring();
		}
		for (int i = this._denItems.Count - 1; i >= 0; i--)
		{
			DenItem denItem = this._denItems[i];
			if (!this.ItemIsOwned(denAccessories, denItem.denAccessoryInfo))
			{
				this.RemoveFromStateChange(denItem.denAccessoryInfo);
				this.RemoveDenItem(denItem);
			}
		}
	}

	/// <summary>
	/// Ownership is matched by definition, not inventory ID, so owning any item of the same
	/// definition counts; an empty list returns false.
	/// </summary>
	private bool ItemIsOwned(List<DenAccessoryInfo> ownedItems, DenAccessoryInfo itemToCheck)
	{
		bool result = false;
		for (int i = 0; i < ownedItems.Count; i++)
		{
			if (ownedItems[i].def == itemToCheck.def)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Removal builds fresh delegates; they match the ones added because delegate equality compares
	/// target and method.
	/// </summary>
	private void UnsubscribeEvents()
	{
		if (TouchManager.instance != null)
		{
			TouchManager.instance.OnTapNothing -= this.On_TappedNothing;
		}
		UI_Popup_Gift.AllPopupGiftsClosed -= this.OnAllPopupGiftClosed;
		CoreMessageManager.RemoveListener("Network.tc", new Action<Message>(this.OnTradeComplete), string.Empty);
		CoreMessageManager.RemoveListener<DenItemRecycleMessage>("Network.dir", new Action<DenItemRecycleMessage>(this.OnDenItemRecycle), string.Empty);
	}

	/// <summary>
	/// Unsubscribes, then clears the selection and the pending batches without sending them.
	/// </summary>
	public override void MOnDestroy()
	{
		this.UnsubscribeEvents();
		this.Cleanup();
	}

	/// <summary>
	/// SetDenItem is called with inDestroying true, so clearing the selection here plays no sound
	/// and skips the item state refresh.
	/// </summary>
	private void Cleanup()
	{
		DenItemManager.SetMoving(false);
		DenItemManager.SetDenItem(null, true);
		this._changedStates.Clear();
		this._changedPetStates.Clear();
	}

	/// <summary>
	/// Unsubscribes, forgets placed items and assigned pets without destroying their objects, drops
	/// the references to any open cap popups, and clears the accessory UI.
	/// </summary>
	private void MOnDisable()
	{
		this.UnsubscribeEvents();
		if (this._denItems != null)
		{
			this._denItems.Clear();
		}
		this._assignedPetStates.Clear();
		this._roomInDenPopup = null;
		this._roomForPetPopup = null;
		if (UI_DenCustomize.instance != null)
		{
			UI_DenCustomize.instance.External_ClearAccessoriesUI();
		}
	}

	/// <summary>
	/// Always allows pets outside the user's own den. While a cap popup is still open it refuses
	/// without queuing another; at the cap it queues one OK popup formatted with the cap and
	/// refuses. Example: with a cap of 3 and three active pets, 3 &gt;= 3, so the popup is queued.
	/// </summary>
	public bool RoomForPet()
	{
		if (!DenManager.MyDen)
		{
			return true;
		}
		if (this._roomForPetPopup != null)
		{
			return false;
		}
		int count = this.activePets.Count;
		int denPetsRoomMax = SharedUtils.DenPetsRoomMax;
		if (count >= denPetsRoomMax)
		{
			string contentFormat = LocalizationChartData.GetString("34427");
			string content = string.Format(contentFormat, denPetsRoomMax);
			string title = LocalizationChartData.GetString("17386");
			this._roomForPetPopup = AJPWWindowManager.QueuePopupOK(content, title, new Action<string>(this.OnRoomForPetPopupClosed), null).window;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Counts placed accessories plus one each for custom wallpaper and flooring against the
	/// accessory cap. Example: with a cap of 50, 48 placed items plus wallpaper and flooring give
	/// 50, which fails. Other dens and open popups are handled as in RoomForPet.
	/// </summary>
	private bool RoomInDen()
	{
		if (!DenManager.MyDen)
		{
			return true;
		}
		if (this._roomInDenPopup != null)
		{
			return false;
		}
		int count = this._denItems.Count;
		int denAccessoriesRoomMax = SharedUtils.DenAccessoriesRoomMax;
		if (this.wallPaper != null)
		{
			count++;
		}
		if (this.flooring != null)
		{
			count++;
		}
		if (count >= denAccessoriesRoomMax)
		{
			string contentFormat = LocalizationChartData.GetString("17385");
			string content = string.Format(contentFormat, denAccessoriesRoomMax);
			string title = LocalizationChartData.GetString("17386");
			this._roomInDenPopup = AJPWWindowManager.QueuePopupOK(content, title, new Action<string>(this.OnRoomInDenPopupClosed), null).window;
			return false;
		}
		return true;
	}

	private void OnRoomForPetPopupClosed(string button)
	{
		this._roomForPetPopup = null;
	}

	private void OnRoomInDenPopupClosed(string button)
	{
		this._roomInDenPopup = null;
	}

	/// <summary>
	/// Casts through the den and interactable layers and picks a surface for the item being placed.
	/// Any non-zero inVector casts from the screen centre, and zero casts from the current touch. A
	/// hit on an item that can be stacked on, when the moving accessory can stack, wins and ends
	/// the scan; otherwise the last hit that belongs to no den item is used. If neither exists, a
	/// plain raycast still fills hit, but false is returned.
	/// </summary>
	private bool DenItemRayAll(PurchasedItemInfo inInfo, out RaycastHit hit, Vector2 inVector)
	{
		DenAccessoryInfo denAccessoryInfo = inInfo as DenAccessoryInfo;
		Ray ray;
		if (inVector != Vector2.zero)
		{
			Vector2 screenCentre = CoreSharedUtils.Zero;
			screenCentre.x = (float)Screen.width * 0.5f;
			screenCentre.y = (float)Screen.height * 0.5f;
			ray = PlayerCamera.instance.CachedCamera.ScreenPointToRay(screenCentre);
		}
		else
		{
			ray = PlayerCamera.instance.CachedCamera.ScreenPointToRay(TouchManager.instance.CurrentTouchPos);
		}
		float maxDistance = 200f;
		int layerMask = 0;
		layerMask |= 1 << GetLayer.DenCollision(false);
		layerMask |= 1 << GetLayer.InteractableCollision(false);
		int groundHitIndex = -1;
		int stackHitIndex = -1;
		RaycastHit[] hits = Physics.RaycastAll(ray, maxDistance, layerMask);
		for (int i = 0; i < hits.Length; i++)
		{
			RaycastHit raycastHit = hits[i];
			if (raycastHit.collider.gameObject.layer == GetLayer.DenCollision(false))
			{
				// groundHeight is overwritten by each den-collision hit in array order.
				DenItemManager.groundHeight = raycastHit.point;
			}
			DenItem denItem = DenItemManager.FindDenItem(raycastHit.collider.transform);
			if (denItem == null)
			{
				groundHitIndex = i;
			}
			else if (denAccessoryInfo != null && denItem.denAccessoryInfo != null)
			{
				DenAccessoryDef denAccessoryDef = denItem.denAccessoryInfo.def as DenAccessoryDef;
				DenAccessoryDef movingDef = denAccessoryInfo.def as DenAccessoryDef;
				bool canStack = false;
				if (movingDef != null && movingDef.canStack)
				{
					canStack = true;
				}
				if (denAccessoryDef.canStackOn && canStack && !raycastHit.collider.isTrigger)
				{
					stackHitIndex = i;
					break;
				}
			}
		}
		if (stackHitIndex != -1)
		{
			hit = hits[stackHitIndex];
			return true;
		}
		if (groundHitIndex != -1)
		{
			hit = hits[groundHitIndex];
			return true;
		}
		Physics.Raycast(ray, out hit, maxDistance, layerMask);
		return false;
	}

	/// <summary>
	/// Common spawn path for purchases, server states and pets. Wallpaper and flooring skip
	/// raycasting and replace the current texture; other accessories and pets get a new GameObject
	/// with a DenItem, posed at the given position and angles or, with inUseCameraSpawn, on a
	/// surface found from the camera. Room and pet caps are checked first and end the coroutine
	/// when reached. Unless inFromDenState is set, the new item becomes the selection, and a drag
	/// spawn hands it straight to touch dragging.
	/// </summary>
	private IEnumerator SpawnDenItemInWorld(PurchasedItemInfo inInfo, Vector3 inPosition, Vector3 inEuler, bool inUseCameraSpawn, bool isDrag, bool inHighlight, bool inFromDenState = false)
	{
		DenAccessoryInfo denAccInfo = inInfo as DenAccessoryInfo;
		PetInfo petInfo = inInfo as PetInfo;
		if (inInfo == null)
		{
			yield break;
		}
		PurchasableDef purchaseDef = inInfo.def as PurchasableDef;
		if (purchaseDef == null)
		{
			yield break;
		}
		DenAccessoryDef denAccDef = null;
		// The room check is skipped for wallpaper or flooring when the slot's reference differs
		// from the cached default info object.
		bool byPassRoomCheck = false;
		bool byPassRayCast = false;
		if (denAccInfo != null)
		{
			denAccDef = (denAccInfo.def as DenAccessoryDef);
			if (denAccDef != null)
			{
				if (denAccDef.itemType == DenAccessoryDef.EItemType.FLOORING)
				{
					if (this.flooring != this._defaultFlooringInfo)
					{
						byPassRoomCheck = true;
					}
					byPassRayCast = true;
				}
				else if (denAccDef.itemType == DenAccessoryDef.EItemType.WALLPAPER)
				{
					if (this.wallPaper != this._defaultWallpaperInfo)
					{
						byPassRoomCheck = true;
					}
					byPassRayCast = true;
				}
			}
		}
		if (!byPassRoomCheck && denAccInfo != null && !this.RoomInDen())
		{
			yield break;
		}
		if (petInfo != null && !this.RoomForPet())
		{
			yield break;
		}
		Vector3 newPosition = inPosition;
		Quaternion newRotation = Quaternion.Euler(inEuler);
		Vector3 hitNormal = CoreSharedUtils.Zero;
		// Camera placement first tries DenItemRayAll from the chosen point; any non-zero point
		// casts from the screen centre, so drag spawns also start there.
		if (!byPassRayCast && inUseCameraSpawn)
		{
			Vector2 screenPoint = CoreSharedUtils.Zero;
			if (isDrag)
			{
				screenPoint = TouchManager.instance.CurrentTouchPos;
			}
			else
			{
				screenPoint.x = (float)Screen.width * 0.5f;
				screenPoint.y = (float)Screen.height * 0.5f;
			}
			RaycastHit hit;
			if (this.DenItemRayAll(inInfo, out hit, screenPoint))
			{
				newPosition = hit.point;
				hitNormal = hit.normal;
				this._tempGizmoSpawnPoint = hit.point;
				this._tempGizmoHitNormal = hit.normal;
			}
			else
			{
				// Fallback chain from the screen centre: an interactable hit counts only if it is
				// a DenItem that can be stacked on; next come the den floor and walls within 500
				// units; then sphere casts of radius 5, 10, 15, 20 and 25 on the den layer; then a
				// 2-unit downward ray from half a unit above the avatar. If all miss, nothing is
				// spawned.
				Vector2 screenCentre = CoreSharedUtils.Zero;
				screenCentre.x = (float)Screen.width * 0.5f;
				screenCentre.y = (float)Screen.height * 0.5f;
				Ray ray = PlayerCamera.instance.CachedCamera.ScreenPointToRay(screenCentre);
				int layerMask = 0;
				bool isHit = false;
				layerMask = 0;
				layerMask |= 1 << GetLayer.InteractableCollision(false);
				isHit = Physics.Raycast(ray, out hit, 500f, layerMask);
				if (isHit)
				{
					// GetComponent looks only on the hit collider's own object, not its parents.
					DenItem hitDenItem = hit.collider.gameObject.GetComponent<DenItem>();
					if (hitDenItem == null || hitDenItem.denAccDef == null || !hitDenItem.denAccDef.canStackOn)
					{
						isHit = false;
					}
				}
				if (!isHit)
				{
					layerMask = 0;
					layerMask |= 1 << GetLayer.DenCollision(false);
					isHit = Physics.Raycast(ray, out hit, 500f, layerMask);
				}
				if (!isHit)
				{
					for (int i = 0; i < 5; i++)
					{
						float radius = (float)i * 5f + 5f;
						isHit = Physics.SphereCast(ray, radius, out hit, 500f, layerMask);
						if (isHit)
						{
							break;
						}
					}
				}
				if (!isHit)
				{
					layerMask = 0;
					layerMask |= 1 << GetLayer.DenCollision(false);
					Vector3 origin = Avatar_Local.instance.transform.position + Vector3.up * 0.5f;
					ray = new Ray(origin, Vector3.down);
					isHit = Physics.Raycast(ray, out hit, 2f, layerMask);
				}
				if (isHit)
				{
					newPosition = hit.point;
					hitNormal = hit.normal;
					this._tempGizmoSpawnPoint = hit.point;
					this._tempGizmoHitNormal = hit.normal;
				}
				else
				{
					yield break;
				}
			}
		}
		string assetPath = "DenAccessories/" + purchaseDef.bundleID + "/Model/";
		Texture assetTex = null;
		if (denAccInfo != null)
		{
			denAccDef = (denAccInfo.def as DenAccessoryDef);
		}
		bool canManipulate = true;
		// The old flooring is queued as not in use before the new one loads. The new flooring is
		// queued as in use and shown only if its texture loads; if the load fails, flooring still
		// points at the new info and ChangeFlooring is not called.
		if (denAccInfo != null && denAccDef.itemType == DenAccessoryDef.EItemType.FLOORING)
		{
			if (this.flooring != null)
			{
				this.ModifyDenState(this.flooring, null, false, inFromDenState, -1, string.Empty);
			}
			this.flooring = denAccInfo;
			yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture>(assetPath, base.gameObject, BundleLoadType.LoadAsset, BundleQueue.DenItemMesh, delegate(Texture loadedTexture)
			{
				assetTex = loadedTexture;
			}, AssetQualityLevel.None, string.Empty));
			if (assetTex != null)
			{
				this.ModifyDenState(this.flooring, null, true, inFromDenState, -1, string.Empty);
				DenManager.instance.ChangeFlooring(assetTex, this.flooring);
			}
			// Wallpaper and flooring never become placed objects.
			canManipulate = false;
		}
		else if (denAccInfo != null && denAccDef.itemType == DenAccessoryDef.EItemType.WALLPAPER)
		{
			if (this.wallPaper != null)
			{
				this.ModifyDenState(this.wallPaper, null, false, inFromDenState, -1, string.Empty);
			}
			this.wallPaper = denAccInfo;
			yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture>(assetPath, base.gameObject, BundleLoadType.LoadAsset, BundleQueue.DenItemMesh, delegate(Texture loadedTexture)
			{
				assetTex = loadedTexture;
			}, AssetQualityLevel.None, string.Empty));
			if (assetTex != null)
			{
				this.ModifyDenState(this.wallPaper, null, true, inFromDenState, -1, string.Empty);
				DenManager.instance.ChangeWallpaper(assetTex, this.wallPaper);
			}
			canManipulate = false;
		}
		if (canManipulate)
		{
			if (denAccInfo != null || petInfo != null)
			{
				// The object is named after the bundle ID and gets its DenItem before posing, so
				// AllAccessoryRotation starts from an identity rotation.
				GameObject denItemObj = new GameObject(purchaseDef.bundleID);
				DenItem cDenItem = denItemObj.AddComponent<DenItem>();
				if (inUseCameraSpawn)
				{
					// Wall hits (normal y below 0.5) tilt the item's up vector onto the normal
					// and, since a fresh object's right vector is (1, 0, 0), add 135 degrees to
					// the x angle. Ground hits tilt the same way and add inEuler.y to the yaw, for
					// example 180 from spawnEuler.
					if (hitNormal.y < 0.5f)
					{
						newRotation = DenItemManager.AllAccessoryRotation(cDenItem, hitNormal);
						Vector3 b = cDenItem.transform.TransformDirection(Vector3.right) * 135f;
						newRotation.eulerAngles += b;
					}
					else
					{
						newRotation = DenItemManager.AllAccessoryRotation(cDenItem, hitNormal);
						Vector3 b2 = cDenItem.transform.up * inEuler.y;
						newRotation.eulerAngles += b2;
					}
				}
				else
				{
					newRotation.eulerAngles = inEuler;
				}
				denItemObj.transform.position = newPosition;
				denItemObj.transform.rotation = newRotation;
				// A definition scale other than 1 sets a uniform local scale.
				if (denAccDef != null && denAccDef.scale != 1f)
				{
					denItemObj.transform.localScale = CoreSharedUtils.One * denAccDef.scale;
				}
				cDenItem.SetInfo(inInfo, false, false);
				// Pets stay out of _denItems, so RoomInDen counts accessories only; RoomForPet
				// counts pets through _activePets.
				if (petInfo == null)
				{
					this._denItems.Add(cDenItem);
				}
				// Yields one frame at a time until the item's touchable is assigned, with no time
				// limit; the selection and drag calls below need it.
				while (cDenItem.touchable == null)
				{
					yield return null;
				}
				if (!inFromDenState)
				{
					this.TouchDenItem(cDenItem);
				}
				if (inUseCameraSpawn)
				{
					if (isDrag)
					{
						cDenItem.TouchDragStart(cDenItem.touchable);
						cDenItem.TouchDrag(cDenItem.touchable);
						TouchManager.instance.SetupDenItemDragOut(cDenItem.touchable);
					}
					else
					{
						// Non-drag camera spawns select the touchable of denItem, which
						// TouchDenItem has just set to this item.
						TouchManager.instance.SelectTouchable(DenItemManager.denItem.touchable);
					}
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// Editor gizmo: a red sphere at the last camera spawn point and a green 10-unit line along its
	/// hit normal.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(this._tempGizmoSpawnPoint, 0.5f);
		Gizmos.color = Color.green;
		Gizmos.DrawLine(this._tempGizmoSpawnPoint, this._tempGizmoSpawnPoint + this._tempGizmoHitNormal * 10f);
		Gizmos.color = Color.white;
	}

	/// <summary>
	/// Player-started spawn at the avatar, or at the origin when there is none, using camera
	/// placement and the spawnEuler facing; callers can yield on it to wait for the whole spawn.
	/// </summary>
	public IEnumerator External_SpawnDenItemInWorld(PurchasedItemInfo inInfo, bool isDrag)
	{
		Vector3 pos = (!(Avatar_Local.instance == null)) ? Avatar_Local.instance.transform.position : Vector3.zero;
		yield return base.StartCoroutine(this.SpawnDenItemInWorld(inInfo, pos, DenItemManager.spawnEuler, true, isDrag, true, false));
		yield break;
	}

	/// <summary>
	/// Runs each frame: outside customize mode the selection is cleared, the placement marker
	/// follows the selection, and a two-finger touch rotates the selected item by the touchable's
	/// current rotation in the negative direction.
	/// </summary>
	public override void MUpdate()
	{
		base.MUpdate();
		if (DenManager.instance == null)
		{
			return;
		}
		if (!DenManager.instance.isCustomizing)
		{
			DenItemManager.ResetDenItem();
		}
		if (this.PlacementObject != null)
		{
			CoreSharedUtils.SetActive(this.PlacementObject, DenItemManager.denItem != null);
		}
		this.SetPlacementObject();
		if (TouchManager.TouchCount == 2)
		{
			this.DenItemRotate(false, false);
		}
	}

	/// <summary>
	/// Used by taps on empty space, recycling and leaving customize mode; unlike Cleanup it is not
	/// a destroying reset, so the removal sound can play in customize mode.
	/// </summary>
	public static void ResetDenItem()
	{
		DenItemManager.SetDenItem(null, false);
	}

	public void On_TappedNothing()
	{
		DenItemManager.ResetDenItem();
	}

	public void TouchDenItem(DenItem inDenItem)
	{
		DenItemManager.SetDenItem(inDenItem, false);
	}

	/// <summary>
	/// Fits the marker to the selected item's box: its size is the collider size times the
	/// transform's local scale and the definition scale, and its position is offset by the collider
	/// centre along the item's right, up and forward axes. Example: size (1, 2, 1), local scale 1
	/// and definition scale 2 give a marker scale of (2, 4, 2).
	/// </summary>
	private void SetPlacementObject()
	{
		if (DenItemManager.denItem == null || DenItemManager.denItem.boxCollider == null)
		{
			return;
		}
		BoxCollider boxCollider = null;
		boxCollider = DenItemManager.denItem.boxCollider;
		if (this._placementObjectRenderer == null)
		{
			this._placementObjectRenderer = this.PlacementObject.GetComponent<Renderer>();
			return;
		}
		Color activeColor = this._activeColor;
		Color color = this._placementObjectRenderer.material.GetColor("_Color");
		if (color != activeColor)
		{
			this._placementObjectRenderer.material.SetColor("_Color", activeColor);
		}
		Vector3 position = boxCollider.transform.position;
		Quaternion rotation = boxCollider.transform.rotation;
		Vector3 center = boxCollider.center;
		Vector3 localScale = boxCollider.transform.localScale;
		Vector3 size = boxCollider.size;
		size.x *= localScale.x;
		size.y *= localScale.y;
		size.z *= localScale.z;
		if (DenItemManager.denItem.denAccDef != null)
		{
			size *= DenItemManager.denItem.denAccDef.scale;
		}
		position += center.x * DenItemManager.denItem.transform.right;
		position += center.y * DenItemManager.denItem.transform.up;
		position += center.z * DenItemManager.denItem.transform.forward;
		this.PlacementObject.transform.position = position;
		this.PlacementObject.transform.rotation = rotation;
		this.PlacementObject.transform.localScale = size;
	}

	/// <summary>
	/// Rotates the selected item about its box collider centre, on its up axis or, for
	/// flip-wall-aligned items, its forward axis. Button presses turn 45 degrees, clockwise
	/// positive; gestures turn by the touchable's currentRotation. A pet actor under the item
	/// copies the new rotation, and the pose is queued as in use, so each frame of a gesture
	/// updates the same pending entry.
	/// </summary>
	public void DenItemRotate(bool inButton, bool inClockwise = false)
	{
		if (DenItemManager.denItem == null)
		{
			return;
		}
		Vector3 position = DenItemManager.denItem.transform.position;
		position += DenItemManager.denItem.transform.right * DenItemManager.denItem.boxCollider.center.x;
		position += DenItemManager.denItem.transform.up * DenItemManager.denItem.boxCollider.center.y;
		position += DenItemManager.denItem.transform.forward * DenItemManager.denItem.boxCollider.center.z;
		DenAccessoryDef denAccessoryDef = null;
		if (DenItemManager.denItem.denAccessoryInfo != null)
		{
			denAccessoryDef = (DenItemManager.denItem.denAccessoryInfo.def as DenAccessoryDef);
		}
		float currentRotation = DenItemManager.denItem.touchable.currentRotation;
		Vector3 axis = DenItemManager.denItem.gameObject.transform.up;
		if (denAccessoryDef != null && denAccessoryDef.flipWallAlignment)
		{
			axis = DenItemManager.denItem.gameObject.transform.forward;
		}
		if (inClockwise)
		{
			if (inButton)
			{
				DenItemManager.denItem.gameObject.transform.RotateAround(position, axis, 45f);
			}
			else
			{
				DenItemManager.denItem.gameObject.transform.RotateAround(position, axis, currentRotation);
			}
		}
		else if (inButton)
		{
			DenItemManager.denItem.gameObject.transform.RotateAround(position, axis, -45f);
		}
		else
		{
			DenItemManager.denItem.gameObject.transform.RotateAround(position, axis, -currentRotation);
		}
		Actor_Pet componentInChildren = DenItemManager.denItem.gameObject.GetComponentInChildren<Actor_Pet>();
		if (componentInChildren != null)
		{
			componentInChildren.transform.rotation = DenItemManager.denItem.transform.rotation;
		}
		this.ModifyDenState(DenItemManager.denItem.denAccessoryInfo, DenItemManager.denItem, true, false, -1, string.Empty);
	}

	/// <summary>
	/// Clears the touch selection first, then drops the item from _denItems; for a pet item the
	/// active pet goes too. Destroy runs before the state is queued, but Unity defers destruction
	/// to the end of the frame, so the transform read by ModifyDenState is still valid.
	/// </summary>
	public void RemoveDenItem(DenItem inDenItem)
	{
		TouchManager.instance.SelectTouchable(null);
		this._denItems.Remove(inDenItem);
		if (inDenItem != null)
		{
			if (inDenItem.petInfo != null)
			{
				this.RemoveActivePet(inDenItem.petInfo.invId);
			}
			UnityEngine.Object.Destroy(inDenItem.gameObject);
			this.ModifyDenState(inDenItem.denAccessoryInfo, inDenItem, false, false, -1, string.Empty);
		}
	}

	/// <summary>
	/// Walks up the parent chain from the hit transform until a DenItem is found, returning null
	/// past the root, so hits on child colliders resolve to their owning item.
	/// </summary>
	public static DenItem FindDenItem(Transform inTransform)
	{
		if (inTransform != null)
		{
			DenItem foundDenItem = inTransform.GetComponent<DenItem>();
			if (foundDenItem != null)
			{
				return foundDenItem;
			}
			return DenItemManager.FindDenItem(inTransform.parent);
		}
		return null;
	}

	public static void DenItemSetBoxCollider(DenItem inDenItem, bool inActive)
	{
		if (inDenItem.boxCollider == null)
		{
			return;
		}
		inDenItem.boxCollider.enabled = inActive;
	}

	/// <summary>
	/// The mesh collider is toggled only for climbable or stackable accessories; pet items, with no
	/// accessory info, are left as they are.
	/// </summary>
	public static void DenItemSetMeshCollider(DenItem inDenItem, bool inActive)
	{
		if (inDenItem.meshCollider == null)
		{
			return;
		}
		if (inDenItem.denAccessoryInfo == null)
		{
			return;
		}
		DenAccessoryDef denAccessoryDef = inDenItem.denAccessoryInfo.def as DenAccessoryDef;
		if (denAccessoryDef == null)
		{
			return;
		}
		if (denAccessoryDef.canClimb || denAccessoryDef.canStack)
		{
			inDenItem.meshCollider.enabled = inActive;
		}
	}

	/// <summary>
	/// Computes where the selected item would go under the current single touch. Without an item,
	/// outside customize mode, or with a touch count other than one, it returns false with the
	/// current pose. Otherwise it casts from the touch, tilts the item onto the hit normal and
	/// returns true with the new pose, unless the ray misses, the item has no box collider, or its
	/// current height above groundHeight exceeds maxStackDistance.
	/// </summary>
	public static bool DenItemGetMovement(DenItem inDenItem, out Vector3 outPosition, out Quaternion outRotation)
	{
		Vector3 position = CoreSharedUtils.Zero;
		Quaternion rotation = Quaternion.identity;
		if (inDenItem == null)
		{
			outPosition = position;
			outRotation = rotation;
			return false;
		}
		position = inDenItem.gameObject.transform.position;
		rotation = inDenItem.gameObject.transform.rotation;
		if (!DenManager.instance.isCustomizing || TouchManager.TouchCount != 1)
		{
			outPosition = position;
			outRotation = rotation;
			return false;
		}
		RaycastHit raycastHit;
		bool isHit = DenItemManager.DenItemRayAll(inDenItem, out raycastHit, Vector2.zero);
		bool canMove = false;
		if (isHit)
		{
			canMove = true;
			Vector3 point = raycastHit.point;
			Vector3 normal = raycastHit.normal;
			Quaternion newRotation = inDenItem.gameObject.transform.rotation;
			DenAccessoryDef denAccessoryDef = null;
			if (inDenItem.denAccessoryInfo != null)
			{
				denAccessoryDef = (inDenItem.denAccessoryInfo.def as DenAccessoryDef);
			}
			BoxCollider boxCollider = inDenItem.boxCollider;
			if (boxCollider == null)
			{
				outPosition = position;
				outRotation = rotation;
				return false;
			}
			newRotation = DenItemManager.AllAccessoryRotation(inDenItem, normal);
			Vector3 currentEuler = inDenItem.gameObject.transform.eulerAngles;
			Vector3 newEuler = newRotation.eulerAngles;
			// When the turn from the current angles is large, the pose snaps: on a wall, flip-wall
			// items face along the normal and others get x = 90; on the ground the yaw becomes
			// 180.
			if (DenItemManager.MovingBetweenGroundAndWall(currentEuler, newEuler))
			{
				Vector3 alignedEuler = newRotation.eulerAngles;
				if (normal.y < 0.5f)
				{
					if (denAccessoryDef != null && denAccessoryDef.flipWallAlignment)
					{
						alignedEuler = Quaternion.LookRotation(normal).eulerAngles;
					}
					else
					{
						alignedEuler.x = 90f;
					}
				}
				else
				{
					alignedEuler.y = DenItemManager.spawnEuler.y;
				}
				newRotation.eulerAngles = alignedEuler;
			}
			// Wall and any-location items with a store pivot are pushed out along their forward
			// axis by the pivot's depth.
			if (denAccessoryDef != null && (denAccessoryDef.itemLocation == DenAccessoryDef.EItemLocation.WALL || denAccessoryDef.itemLocation == DenAccessoryDef.EItemLocation.ALL) && inDenItem.storePivot != null)
			{
				point += inDenItem.gameObject.transform.forward * Mathf.Abs(inDenItem.storePivot.localPosition.z);
			}
			// Height is checked using the item's current y, not the hit point. Example: y 1.2,
			// ground y 0 and maxStackDistance 1 give 1.2 > 1, so the move is refused and the pose
			// kept.
			bool isOnGround = DenItemManager.IsOnGround(normal);
			float y = inDenItem.gameObject.transform.position.y;
			float groundY = DenItemManager.groundHeight.y;
			float heightAboveGround = y - groundY;
			bool withinStackDistance = heightAboveGround <= DenItemManager.maxStackDistance;
			// Flip-wall items on a surface that is not ground are pushed out along the normal by
			// half the box depth.
			if (!isOnGround && denAccessoryDef != null && denAccessoryDef.flipWallAlignment)
			{
				point += normal * inDenItem.boxCollider.size.z * 0.5f;
			}
			if (withinStackDistance)
			{
				position = point;
				rotation = newRotation;
			}
			else
			{
				canMove = false;
			}
		}
		else
		{
			canMove = false;
		}
		outPosition = position;
		outRotation = rotation;
		return canMove;
	}

	/// <summary>
	/// Same selection rules as the purchase overload, but the moving item is a placed DenItem: a
	/// stack hit needs the target's canStackOn and the moving item's canStack, and pets may always
	/// stack. DenItemGetMovement passes a zero vector, so there it casts from the touch.
	/// </summary>
	public static bool DenItemRayAll(DenItem inDenItem, out RaycastHit hit, Vector2 inVector)
	{
		Ray ray;
		// Any non-screenCentre vector casts from the screen centre; its value is ignored. Zero casts from
		// the current touch.
		if (inVector != Vector2.zero)
		{
			Vector2 screenCentre = CoreSharedUtils.Zero;
			screenCentre.x = (float)Screen.width * 0.5f;
			screenCentre.y = (float)Screen.height * 0.5f;
			ray = PlayerCamera.instance.CachedCamera.ScreenPointToRay(screenCentre);
		}
		else
		{
			ray = PlayerCamera.instance.CachedCamera.ScreenPointToRay(TouchManager.instance.CurrentTouchPos);
		}
		float maxDistance = 200f;
		int layerMask = 0;
		layerMask |= 1 << GetLayer.DenCollision(false);
		layerMask |= 1 << GetLayer.InteractableCollision(false);
		int groundHitIndex = -1;
		int stackHitIndex = -1;
		RaycastHit[] hits = Physics.RaycastAll(ray, maxDistance, layerMask);
		for (int i = 0; i < hits.Length; i++)
		{
			RaycastHit raycastHit = hits[i];
			if (raycastHit.collider.gameObject.layer == GetLayer.DenCollision(false))
			{
				// Every hit on the den collision layer updates groundHeight, so after the loop it
				// holds the last such hit in hits order, which RaycastAll does not sort by
				// distance.
				DenItemManager.groundHeight = raycastHit.point;
			}
			DenItem denItem = DenItemManager.FindDenItem(raycastHit.collider.transform);
			if (denItem == null)
			{
				groundHitIndex = i;
			}
			else
			{
				bool canStackOn = false;
				bool canStack = false;
				if (denItem.denAccessoryInfo != null)
				{
					DenAccessoryDef denAccessoryDef = denItem.denAccessoryInfo.def as DenAccessoryDef;
					canStackOn = denAccessoryDef.canStackOn;
				}
				DenAccessoryDef movingDef;
				if (inDenItem.denAccessoryInfo != null)
				{
					movingDef = (inDenItem.denAccessoryInfo.def as DenAccessoryDef);
					canStack = movingDef.canStack;
				}
				if (inDenItem.petInfo != null)
				{
					canStack = true;
				}
				if (canStackOn && canStack && !raycastHit.collider.isTrigger)
				{
					stackHitIndex = i;
					// The break stops the scan, so groundHeight may not be updated by hits later
					// in the hits.
					break;
				}
			}
		}
		if (stackHitIndex != -1)
		{
			hit = hits[stackHitIndex];
			return true;
		}
		if (groundHitIndex != -1)
		{
			hit = hits[groundHitIndex];
			return true;
		}
		Physics.Raycast(ray, out hit, maxDistance, layerMask);
		return false;
	}

	/// <summary>
	/// Switches both colliders together and sets isMoving to the opposite, so turning colliders off
	/// marks the item as moving; the animation is reset and the item's state refreshed either way.
	/// </summary>
	public static void DenItemSetCollider(DenItem inDenItem, bool inActive)
	{
		if (inDenItem == null)
		{
			return;
		}
		DenItemManager.DenItemSetMeshCollider(inDenItem, inActive);
		DenItemManager.DenItemSetBoxCollider(inDenItem, inActive);
		inDenItem.ResetAnimation();
		DenItemManager.SetMoving(!inActive);
		inDenItem.ModifyDenItemState(false);
	}

	/// <summary>
	/// Rotates the item so its up vector matches the hit normal, applied on top of its current
	/// rotation. Example: an upright item and normal (0, 0, 1) give a 90 degree turn about the x
	/// axis.
	/// </summary>
	public static Quaternion AllAccessoryRotation(DenItem inDenItem, Vector3 inHitNormal)
	{
		Quaternion result = Quaternion.FromToRotation(inDenItem.transform.up, inHitNormal) * inDenItem.transform.rotation;
		return result;
	}

	/// <summary>
	/// Compares raw Euler differences: more than 50 degrees on x or z counts as a switch, and y is
	/// ignored, so pure yaw turns never count. Example: (0, 180, 0) to (90, 180, 0) gives 90 on x,
	/// which returns true.
	/// </summary>
	public static bool MovingBetweenGroundAndWall(Vector3 inCurrentEuler, Vector3 inDesiredEuler)
	{
		Vector3 eulerDelta = inDesiredEuler - inCurrentEuler;
		eulerDelta.x = Mathf.Abs(eulerDelta.x);
		eulerDelta.y = Mathf.Abs(eulerDelta.y);
		eulerDelta.z = Mathf.Abs(eulerDelta.z);
		return eulerDelta.x > 50f || eulerDelta.z > 50f;
	}

	public static void SetMoving(bool inMoving)
	{
		DenItemManager.isMoving = inMoving;
	}

	/// <summary>
	/// Only a real change touches the selection: clearing also clears the touch selection, and
	/// unless inDestroying is set, a newly selected item refreshes its state and, in customize
	/// mode, a placed or removed sound plays. canEdit is recomputed on every call.
	/// </summary>
	private static void SetDenItem(DenItem inDenItem, bool inDestroying = false)
	{
		if (DenItemManager.denItem != inDenItem)
		{
			DenItemManager.denItem = inDenItem;
			if (inDenItem == null)
			{
				TouchManager.instance.SelectTouchable(null);
			}
			if (!inDestroying)
			{
				if (DenItemManager.denItem != null)
				{
					DenItemManager.denItem.ModifyDenItemState(false);
				}
				if (DenItemManager.instance != null && DenManager.instance != null && DenManager.instance.isCustomizing)
				{
					if (DenItemManager.denItem != null)
					{
						CoreAudioManager.PlayUISound(DenItemManager.instance.itemPlacedSound);
					}
					else
					{
						CoreAudioManager.PlayUISound(DenItemManager.instance.itemRemovedSound);
					}
				}
			}
		}
		DenItemManager.canEdit = (DenItemManager.denItem != null);
	}

	/// <summary>
	/// With a unit normal, y &gt;= 0.5 means the surface is tilted at most 60 degrees from
	/// horizontal; steeper surfaces count as wall.
	/// </summary>
	public static bool IsOnGround(Vector3 inNormalDir)
	{
		return inNormalDir.y >= 0.5f;
	}

	/// <summary>
	/// Sets or clears the portal on an item and sends the batch at once. Example: a buddy with
	/// dbUserId 42 sends 42 and the name from BuddyManager; no buddy sends -1 and "null", which
	/// ModifyDenState turns into ID 0 and an empty name.
	/// </summary>
	public void SetPortal(DenItem inDenItem, BuddyInfo inBuddyInfo)
	{
		if (inDenItem == null)
		{
			return;
		}
		int inPortalInvID = -1;
		string inPortalUserName = "null";
		if (inBuddyInfo != null)
		{
			inPortalInvID = inBuddyInfo.dbUserId;
			inPortalUserName = SingletonManagerBase<BuddyManager>.instance.GetNameByDbUserId(inPortalInvID);
		}
		this.ModifyDenState(inDenItem.denAccessoryInfo, inDenItem, true, false, inPortalInvID, inPortalUserName);
		this.SendDenStateChange();
	}

	private RaycastHit _rayhit;

	/// <summary>
	/// Default infos cached by the revert methods; SpawnDenItemInWorld compares the current slots
	/// against them by reference.
	/// </summary>
	private DenAccessoryInfo _defaultFlooringInfo;

	/// <summary>
	/// Default textures loaded by SetupWallpaperFlooring; null until those loads complete.
	/// </summary>
	private Texture defaultFlooringTexture;

	private DenAccessoryInfo _defaultWallpaperInfo;

	private Texture defaultWallpaperTexture;

	/// <summary>
	/// Cap popups currently open; while non-null, the room checks refuse without queuing another
	/// popup, until the close callbacks clear them.
	/// </summary>
	private AJPWWindow _roomForPetPopup;

	private AJPWWindow _roomInDenPopup;

	/// <summary>
	/// Last camera spawn hit, read only by OnDrawGizmos.
	/// </summary>
	private Vector3 _tempGizmoSpawnPoint;

	private Vector3 _tempGizmoHitNormal;

	/// <summary>
	/// UI sounds SetDenItem plays when a selection is made or cleared in customize mode.
	/// </summary>
	public CoreAudioSource itemPlacedSound;

	public CoreAudioSource itemRemovedSound;
}
