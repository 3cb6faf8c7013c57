/*
 * Holds the def id, owner, emote state, colors, pattern, eyes, eyelashes and equipped accessories
 * of an avatar or pet, and pushes changes to the actors that display it. Every appearance setter
 * and every accessory change raises a flag in _dirtyTypes. ApplyChangesToRegisteredActors later
 * calls the matching update on each actor added through RegisterActor and then clears the flags,
 * so callers set values first and apply them afterwards. Defs come from the pet chart for PetInfo
 * instances and from the avatar chart otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActorInfo : PurchasedItemInfo
{
	private enum ActorDirtyType
	{
		BodyColor,
		EyeColor,
		EyeTexture,
		PatternColor,
		PatternTexture,
		EyeLashes,
		Accessory,
		Count
	}

	private string _defID;

	private UserInfo _ui;

	private string _colorBody1DefID;

	private string _colorBody2DefID;

	private string _colorPatternDefID;

	private string _colorEyeDefID;

	private string _patternDefID;

	private string _eyeDefID;

	private bool _hasEyelashes;

	/// <summary>
	/// Sized to the seven ActorDirtyType values before Count; ApplyChangesToRegisteredActors also
	/// loops to 7, so both must change together if a kind is added.
	/// </summary>
	private bool[] _dirtyTypes = new bool[7];

	private List<ClothingInfo> _equippedAccessories = new List<ClothingInfo>();

	protected string _localizedName = string.Empty;

	private List<ActorBase> _registeredActors = new List<ActorBase>();

	public string defID
	{
		get
		{
			return _defID;
		}
		// Values failing isValidDefID are ignored. Otherwise the lookup result from the pet or
		// avatar chart goes into def, and _defID changes only when that result is non-null, so an
		// unknown id keeps the old one.
		set
		{
			if (BaseDef.isValidDefID(value))
			{
				if (this is PetInfo)
				{
					def = ChartDataObject<AvatarDef, PetChartData>.GetDefWithDefID(value);
				}
				else
				{
					def = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(value);
				}
				if (def != null)
				{
					_defID = value;
				}
			}
		}
	}

	public AvatarDef Def
	{
		get
		{
			// Uses the cached def while its id matches defID. Otherwise it looks the def up again
			// and caches only a non-null result, so a failed lookup returns null yet keeps the old
			// cache.
			if (def != null && def.defID == defID)
			{
				return def as AvatarDef;
			}
			AvatarDef avatarDef = ((!(this is PetInfo)) ? ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(defID) : ChartDataObject<AvatarDef, PetChartData>.GetDefWithDefID(defID));
			if (avatarDef != null)
			{
				def = avatarDef;
			}
			return avatarDef;
		}
	}

	/// <summary>
	/// Without a linked UserInfo the account counts as NonMember and the user name is empty.
	/// </summary>
	public AccountType accountType => (userInfo != null) ? userInfo.accountType : AccountType.NonMember;

	public string userName => (userInfo != null) ? userInfo.GetUserName() : string.Empty;

	public UserInfo userInfo
	{
		get
		{
			return _ui;
		}
		set
		{
			_ui = value;
		}
	}

	public AvatarEmoteDef persistentEmote { get; set; }

	public string persistentEmoteData { get; set; }

	public AvatarEmoteDef activeEmote { get; set; }

	public MiniGameDef hostPvpDef { get; set; }

	public AvatarInfo avatarInfo => this as AvatarInfo;

	public PetInfo petInfo => this as PetInfo;

	public string colorBody1DefID
	{
		get
		{
			return _colorBody1DefID;
		}
		set
		{
			// Both body colors share the BodyColor flag, and each setter raises its flag even when
			// the value does not change.
			_dirtyTypes[(int)ActorDirtyType.BodyColor] = true;
			_colorBody1DefID = value;
		}
	}

	public string colorBody2DefID
	{
		get
		{
			return _colorBody2DefID;
		}
		set
		{
			_dirtyTypes[(int)ActorDirtyType.BodyColor] = true;
			_colorBody2DefID = value;
		}
	}

	public string colorPatternDefID
	{
		get
		{
			return _colorPatternDefID;
		}
		set
		{
			_dirtyTypes[(int)ActorDirtyType.PatternColor] = true;
			_colorPatternDefID = value;
		}
	}

	public string colorEyeDefID
	{
		get
		{
			return _colorEyeDefID;
		}
		set
		{
			_dirtyTypes[(int)ActorDirtyType.EyeColor] = true;
			_colorEyeDefID = value;
		}
	}

	public string patternDefID
	{
		get
		{
			return _patternDefID;
		}
		set
		{
			_dirtyTypes[(int)ActorDirtyType.PatternTexture] = true;
			_patternDefID = value;
		}
	}

	public string eyeDefID
	{
		get
		{
			return _eyeDefID;
		}
		set
		{
			_dirtyTypes[(int)ActorDirtyType.EyeTexture] = true;
			_eyeDefID = value;
		}
	}

	public bool hasEyelashes
	{
		get
		{
			return _hasEyelashes;
		}
		set
		{
			_dirtyTypes[(int)ActorDirtyType.EyeLashes] = true;
			_hasEyelashes = value;
		}
	}

	public List<ClothingInfo> EquippedAccessories => _equippedAccessories;

	protected virtual List<ClothingInfo> GetEquippedAccessories()
	{
		return EquippedAccessories;
	}

	/// <summary>
	/// Equipping skips an accessory whose invId is already listed; unequipping uses List.Remove,
	/// which matches by Equals rather than by invId. The Accessory flag is raised either way, even
	/// when the list stays the same.
	/// </summary>
	public void SetEquipped(ClothingInfo c, bool on)
	{
		if (on)
		{
			bool isAlreadyEquipped = false;
			foreach (ClothingInfo equippedAccessory in EquippedAccessories)
			{
				if (equippedAccessory.invId == c.invId)
				{
					isAlreadyEquipped = true;
					break;
				}
			}
			if (!isAlreadyEquipped)
			{
				EquippedAccessories.Add(c);
			}
		}
		else
		{
			EquippedAccessories.Remove(c);
		}
		_dirtyTypes[(int)ActorDirtyType.Accessory] = true;
	}

	public bool IsEquipped(int invId)
	{
		return EquippedAccessories.Find((ClothingInfo x) => x.invId == invId) != null;
	}

	public ClothingInfo GetEquipped(int invId)
	{
		return EquippedAccessories.Find((ClothingInfo x) => x.invId == invId);
	}

	public List<AvatarAccessoryDef> GetEquippedAccessoryDefs()
	{
		List<AvatarAccessoryDef> accessoryDefs = new List<AvatarAccessoryDef>();
		foreach (ClothingInfo equippedAccessory in EquippedAccessories)
		{
			// The cast throws InvalidCastException for a def that is not an AvatarAccessoryDef;
			// results follow the equipped list's order.
			accessoryDefs.Add((AvatarAccessoryDef)equippedAccessory.def);
		}
		return accessoryDefs;
	}

	/// <summary>
	/// The base version returns null; AvatarInfo overrides it with a binary encoding.
	/// </summary>
	public virtual string ToBase64String(List<ClothingInfo> forcedAccList = null)
	{
		return null;
	}

	/// <summary>
	/// inCopy must be an ActorInfo or the cast throws. Dirty flags, registered actors and
	/// accessories get new containers, so later changes to either side stay separate, while the
	/// ClothingInfo, ActorBase and UserInfo objects inside are shared.
	/// </summary>
	public override void CopyInto(ItemInfo inCopy)
	{
		base.CopyInto(inCopy);
		ActorInfo actorInfo = (ActorInfo)inCopy;
		// Written to the field directly, skipping the setter's validation and def lookup.
		actorInfo._defID = defID;
		actorInfo.userInfo = userInfo;
		actorInfo.persistentEmote = persistentEmote;
		actorInfo.persistentEmoteData = persistentEmoteData;
		actorInfo.activeEmote = activeEmote;
		actorInfo.hostPvpDef = hostPvpDef;
		actorInfo._dirtyTypes = new List<bool>(_dirtyTypes).ToArray();
		actorInfo._colorBody1DefID = _colorBody1DefID;
		actorInfo._colorBody2DefID = _colorBody2DefID;
		actorInfo._colorPatternDefID = _colorPatternDefID;
		actorInfo._colorEyeDefID = _colorEyeDefID;
		actorInfo._patternDefID = _patternDefID;
		actorInfo._eyeDefID = eyeDefID;
		actorInfo._hasEyelashes = _hasEyelashes;
		actorInfo._localizedName = _localizedName;
		actorInfo._registeredActors = new List<ActorBase>(_registeredActors);
		actorInfo._equippedAccessories = new List<ClothingInfo>(_equippedAccessories);
	}

	public bool EquipAccessoryWithInfo(ClothingInfo inInfo)
	{
		_dirtyTypes[(int)ActorDirtyType.Accessory] = true;
		return true;
	}

	public bool UnequipAccessoryWithInfo(ClothingInfo inInfo)
	{
		_dirtyTypes[(int)ActorDirtyType.Accessory] = true;
		return true;
	}

	public bool HasData => BaseDef.isValidDefID(defID);

	public virtual string LocalizedName
	{
		get
		{
			return _localizedName;
		}
		set
		{
			// Null, empty, or text not starting with a digit is stored as given; a leading digit
			// means the value holds localization keys.
			if (string.IsNullOrEmpty(value) || !char.IsDigit(value[0]))
			{
				_localizedName = value;
				return;
			}
			// Three '|'-separated keys are each localized; by default "10|20|30" becomes text(10)
			// + " " + text(20) + text(30). Any other part count is looked up as one key.
			string[] nameParts = value.Split('|');
			if (nameParts.Length == 3)
			{
				string firstPart = LocalizationChartData.GetString(nameParts[0]);
				string secondPart = LocalizationChartData.GetString(nameParts[1]);
				string thirdPart = LocalizationChartData.GetString(nameParts[2]);
				_localizedName = firstPart + " ";
				switch (GlobalSettingsManager.instance.language)
				{
				case SystemLanguage.French:
				case SystemLanguage.Portuguese:
				case SystemLanguage.Spanish:
				{
					// For these languages the third part's first '$' form comes before the second
					// part, whose second form is picked only when both parts have two forms and
					// the third's second form starts with 'f'.
					string[] secondPartForms = secondPart.Split('$');
					string[] thirdPartForms = thirdPart.Split('$');
					_localizedName += thirdPartForms[0];
					if (secondPartForms.Length > 1 && thirdPartForms.Length > 1 && thirdPartForms[1][0] == 'f')
					{
						_localizedName += secondPartForms[1];
					}
					else
					{
						_localizedName += secondPartForms[0];
					}
					break;
				}
				default:
					_localizedName = _localizedName + secondPart + thirdPart;
					break;
				}
			}
			else
			{
				_localizedName = LocalizationChartData.GetString(value);
			}
		}
	}

	/// <summary>
	/// Registering an actor already present, or unregistering an absent one, does nothing.
	/// </summary>
	public void RegisterActor(ActorBase inActor)
	{
		if (!_registeredActors.Contains(inActor))
		{
			_registeredActors.Add(inActor);
		}
	}

	public void UnregisterActor(ActorBase inActor)
	{
		if (_registeredActors.Contains(inActor))
		{
			_registeredActors.Remove(inActor);
		}
	}

	public void ClearRegisteredActors()
	{
		_registeredActors.Clear();
	}

	/// <summary>
	/// Handles flags in enum order and clears each one after calling its update on every registered
	/// actor, even when none are registered. Each color flag triggers its own pass, so changing
	/// body and eye colors calls UpdateColorsFromInfo twice per actor.
	/// </summary>
	public void ApplyChangesToRegisteredActors()
	{
		for (int i = 0; i < 7; i++)
		{
			if (!_dirtyTypes[i])
			{
				continue;
			}
			switch ((ActorDirtyType)i)
			{
			case ActorDirtyType.BodyColor:
			case ActorDirtyType.EyeColor:
			case ActorDirtyType.PatternColor:
			{
				for (int k = 0; k < _registeredActors.Count; k++)
				{
					_registeredActors[k].UpdateColorsFromInfo();
				}
				break;
			}
			case ActorDirtyType.PatternTexture:
			{
				for (int l = 0; l < _registeredActors.Count; l++)
				{
					_registeredActors[l].UpdatePatternFromInfo();
				}
				break;
			}
			case ActorDirtyType.EyeTexture:
			case ActorDirtyType.EyeLashes:
			{
				for (int j = 0; j < _registeredActors.Count; j++)
				{
					_registeredActors[j].UpdateEyesFromInfo();
				}
				break;
			}
			case ActorDirtyType.Accessory:
			{
				for (int m = 0; m < _registeredActors.Count; m++)
				{
					_registeredActors[m].UpdateAccessoriesFromInfo();
				}
				break;
			}
			}
			_dirtyTypes[i] = false;
		}
	}
}
