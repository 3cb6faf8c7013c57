/*
 * Extends ActorInfo with a treasure hunt id and with ways to build avatars: random, default from a
 * def, NPC with its own user, per-user lookup-or-create, clones and copies. Random, default and
 * cloned avatars take inventory ids from a static counter that counts down from -100000, and NPC
 * users take ids that count down from -5000. ToBase64String and FromBase64String pack and unpack
 * the name, ids and accessories as one binary string in the same field order. Appearance values go
 * through the ActorInfo setters, so they raise dirty flags.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AvatarInfo : ActorInfo
{
	private static int _npcUserID = -5000;

	private static int __tempIdCounter = -100000;

	private string _treasureHuntID;

	public string TreasureHuntID
	{
		get
		{
			return _treasureHuntID;
		}
		set
		{
			_treasureHuntID = value;
		}
	}

	public bool IsOnTreasureHunt => BaseDef.isValidDefID(_treasureHuntID);

	protected AvatarInfo(int inInvId)
	{
		invId = inInvId;
	}

	/// <summary>
	/// Filled through copy.CopyInto, so it gets the ActorInfo fields and the treasure hunt id.
	/// </summary>
	public AvatarInfo(AvatarInfo copy)
	{
		copy.CopyInto(this);
	}

	public static AvatarInfo GetByUserNameAndId(string userName, int inAvatarId)
	{
		UserInfo byUserName = UserInfo.GetByUserName(userName);
		return (byUserName != null) ? byUserName.GetAvatarByInvId(inAvatarId) : null;
	}

	public static AvatarInfo CreateRandom()
	{
		AvatarInfo avatarInfo = new AvatarInfo(__tempIdCounter--);
		avatarInfo.SetRandomDef();
		avatarInfo.SetRandomLook();
		avatarInfo._localizedName = avatarInfo.invId.ToString();
		return avatarInfo;
	}

	public static AvatarInfo CreateNPC(string inName, AvatarDef inAvatarDef)
	{
		return CreateNPC(inName, inAvatarDef.defID);
	}

	public static AvatarInfo CreateNPC(string inName, string inAvatarDefID)
	{
		// The avatar and its new Moderated user are linked both ways, through userInfo and through
		// the user's avatar list.
		UserInfo userInfo = UserInfo.Create(inName, UserNameStatus.Moderated, _npcUserID--);
		AvatarInfo avatarInfo = CreateDefault(inAvatarDefID);
		avatarInfo.userInfo = userInfo;
		userInfo.AddAvatar(avatarInfo);
		return avatarInfo;
	}

	public static AvatarInfo CreateAvatar(UserInfo inUser, int inInvId)
	{
		// Returns the user's existing avatar with this id, or creates, links and adds one, so
		// repeated calls with one id give the same object.
		AvatarInfo avatarInfo = inUser.GetAvatarByInvId(inInvId);
		if (avatarInfo == null)
		{
			avatarInfo = new AvatarInfo(inInvId);
			avatarInfo.defID = string.Empty;
			avatarInfo.userInfo = inUser;
			inUser.AddAvatar(avatarInfo);
		}
		return avatarInfo;
	}

	public static AvatarInfo CreateDefault(string inAvatarDefID)
	{
		AvatarDef avatarDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(inAvatarDefID);
		if (avatarDef != null)
		{
			return CreateDefault(avatarDef);
		}
		return null;
	}

	public static AvatarInfo CreateDefault(AvatarDef inDef)
	{
		AvatarInfo avatarInfo = new AvatarInfo(__tempIdCounter--);
		avatarInfo.def = inDef;
		avatarInfo.DefaultLook(inDef);
		// The localized name passes through the LocalizedName setter, so text starting with a
		// digit would be treated as keys again.
		avatarInfo.LocalizedName = LocalizationChartData.GetString(inDef.localizedNameID);
		return avatarInfo;
	}

	/// <summary>
	/// Carries over only the def id and seven appearance values, each through its setter, under a
	/// fresh negative id; user, name, emotes and accessories stay unset.
	/// </summary>
	public AvatarInfo Clone()
	{
		return new AvatarInfo(__tempIdCounter--)
		{
			defID = defID,
			colorBody1DefID = colorBody1DefID,
			colorBody2DefID = colorBody2DefID,
			colorPatternDefID = colorPatternDefID,
			colorEyeDefID = colorEyeDefID,
			patternDefID = patternDefID,
			eyeDefID = eyeDefID,
			hasEyelashes = hasEyelashes
		};
	}

	public void SetRandomDef()
	{
		AvatarDef randomAvailableAvatarDef = ChartDataObject<AvatarDef, AvatarChartData>.instance.GetRandomAvailableAvatarDef();
		defID = randomAvailableAvatarDef.defID;
	}

	public void SetRandomLook()
	{
		colorBody1DefID = ChartDataObject<ColorDef, ColorChartData>.GetRandomDef().defID;
		colorBody2DefID = ChartDataObject<ColorDef, ColorChartData>.GetRandomDef().defID;
		colorPatternDefID = ChartDataObject<ColorDef, ColorChartData>.GetRandomDef().defID;
		colorEyeDefID = ChartDataObject<ColorDef, ColorChartData>.GetRandomDef().defID;
		patternDefID = ChartDataObject<AvatarPatternDef, AvatarPatternChartData>.GetRandomDef().defID;
		eyeDefID = ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.GetRandomDef().defID;
		hasEyelashes = !(Random.Range(0, 1) == 0);
	}

	public void DefaultLook(AvatarDef inAvatarDef)
	{
		defID = inAvatarDef.defID;
		colorBody1DefID = inAvatarDef.colorBody1DefID;
		colorBody2DefID = inAvatarDef.colorBody2DefID;
		colorPatternDefID = inAvatarDef.colorPatternDefID;
		colorEyeDefID = inAvatarDef.colorEyeDefID;
		eyeDefID = inAvatarDef.defaultEyeDefID;
		patternDefID = inAvatarDef.defaultPatternDefID;
		hasEyelashes = false;
	}

	/// <summary>
	/// Layout: the name as a length-prefixed string, then seven int32 values from defID, both body
	/// colors, pattern color, eye color, eye and pattern. The eyelash bool follows, then a byte
	/// accessory count, then for each accessory its def id and four color ids as int32. A null name
	/// or id gives an empty string; a non-integer id makes int.Parse throw.
	/// </summary>
	public override string ToBase64String(List<ClothingInfo> forcedAccList = null)
	{
		MemoryStream memoryStream = new MemoryStream();
		BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
		if (LocalizedName == null || defID == null || colorBody1DefID == null || colorBody2DefID == null || colorPatternDefID == null || colorEyeDefID == null || eyeDefID == null || patternDefID == null)
		{
			return string.Empty;
		}
		binaryWriter.Write(LocalizedName);
		binaryWriter.Write(int.Parse(defID));
		binaryWriter.Write(int.Parse(colorBody1DefID));
		binaryWriter.Write(int.Parse(colorBody2DefID));
		binaryWriter.Write(int.Parse(colorPatternDefID));
		binaryWriter.Write(int.Parse(colorEyeDefID));
		binaryWriter.Write(int.Parse(eyeDefID));
		binaryWriter.Write(int.Parse(patternDefID));
		binaryWriter.Write(hasEyelashes);
		List<ClothingInfo> list = new List<ClothingInfo>();
		// A forced list replaces the equipped accessories in the output without changing them.
		list = ((forcedAccList == null) ? GetEquippedAccessories() : forcedAccList);
		// Written as one byte, so only counts up to 255 read back correctly.
		binaryWriter.Write((byte)list.Count);
		for (int i = 0; i < list.Count; i++)
		{
			binaryWriter.Write(int.Parse(list[i].def.defID));
			binaryWriter.Write(int.Parse(list[i].color1DefID));
			binaryWriter.Write(int.Parse(list[i].color2DefID));
			binaryWriter.Write(int.Parse(list[i].color3DefID));
			binaryWriter.Write(int.Parse(list[i].color4DefID));
		}
		return System.Convert.ToBase64String(memoryStream.GetBuffer());
	}

	/// <summary>
	/// Reads in ToBase64String's order into an avatar with invId -999. Accessories come back
	/// through outAccessories without being equipped, and each def is looked up in the accessory
	/// chart.
	/// </summary>
	public static AvatarInfo FromBase64String(string inString, out List<ClothingInfo> outAccessories)
	{
		MemoryStream input = new MemoryStream(System.Convert.FromBase64String(inString));
		BinaryReader binaryReader = new BinaryReader(input);
		AvatarInfo avatarInfo = new AvatarInfo(-999);
		avatarInfo.LocalizedName = binaryReader.ReadString();
		avatarInfo.defID = binaryReader.ReadInt32().ToString();
		avatarInfo.colorBody1DefID = binaryReader.ReadInt32().ToString();
		avatarInfo.colorBody2DefID = binaryReader.ReadInt32().ToString();
		avatarInfo.colorPatternDefID = binaryReader.ReadInt32().ToString();
		avatarInfo.colorEyeDefID = binaryReader.ReadInt32().ToString();
		avatarInfo.eyeDefID = binaryReader.ReadInt32().ToString();
		avatarInfo.patternDefID = binaryReader.ReadInt32().ToString();
		avatarInfo.hasEyelashes = binaryReader.ReadBoolean();
		outAccessories = new List<ClothingInfo>();
		byte b = binaryReader.ReadByte();
		for (int i = 0; i < b; i++)
		{
			ClothingInfo clothingInfo = new ClothingInfo();
			clothingInfo.def = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(binaryReader.ReadInt32().ToString());
			clothingInfo.color1DefID = binaryReader.ReadInt32().ToString();
			clothingInfo.color2DefID = binaryReader.ReadInt32().ToString();
			clothingInfo.color3DefID = binaryReader.ReadInt32().ToString();
			clothingInfo.color4DefID = binaryReader.ReadInt32().ToString();
			outAccessories.Add(clothingInfo);
		}
		return avatarInfo;
	}

	/// <summary>
	/// Each value passes through its setter, so the dirty flags are raised and the name follows the
	/// LocalizedName key rules.
	/// </summary>
	public void SetAppearance(AvatarAppearanceInfo inInfo)
	{
		LocalizedName = inInfo.nameData;
		defID = inInfo.defId;
		colorBody1DefID = inInfo.colorBody1DefId;
		colorBody2DefID = inInfo.colorBody2DefId;
		colorPatternDefID = inInfo.colorPatternDefId;
		colorEyeDefID = inInfo.colorEyeDefId;
		eyeDefID = inInfo.eyeDefId;
		patternDefID = inInfo.patternDefId;
		hasEyelashes = inInfo.hasEyelashes;
	}

	/// <summary>
	/// Adds the treasure hunt id on top of ActorInfo's copy; inCopy must be an AvatarInfo.
	/// </summary>
	public override void CopyInto(ItemInfo inCopy)
	{
		base.CopyInto(inCopy);
		AvatarInfo avatarInfo = (AvatarInfo)inCopy;
		avatarInfo._treasureHuntID = _treasureHuntID;
	}
}
