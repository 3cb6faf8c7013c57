/*
 * Holds one pet's look, traits and favorites on top of ActorInfo. It converts the pet to and from
 * a positional string array and a compact base64 binary blob. Pets are built by the field
 * constructor, by Load, by CreateRandom, by CreateDefault, or by copying. Locally made pets take
 * ids from a shared static counter that counts down. ToBase64String and FromBase64String must
 * write and read the same fields in the same order and width, ending with a one-byte accessory
 * count.
 */
using System;
using GameDataCore;
using System.Text;
using System.Collections.Generic;
using System.IO;

public class PetInfo : ActorInfo
{
    public DateTime dateCreated;

    public string trait1DefID;
    public string trait2DefID;
    public string trait3DefID;
    public string favoriteToyDefID;
    public string favoriteFoodDefID;

    public PetInfo(int inPetInvId, string inPetDefId, string inPetName, long createdTs, string inColorBody1DefId,
        string inColorBody2DefId, string inColorEyeDefId, string inEyeDefId, string inPersonality1DefID, string inPersonality2DefID,
        string inPersonality3DefID, string inFavoriteFoodDefID, string inFavoriteToyDefID)
    {
        invId = inPetInvId;
        defID = inPetDefId;
        // Assigned through the property setter, so a name that starts with a digit is localized
        // here too.
        LocalizedName = inPetName;
        // createdTs is read as a Unix timestamp, the same as in Load.
        dateCreated = EpochUtils.UnixTimeStampToDateTime(createdTs);

        colorBody1DefID = inColorBody1DefId;
        colorBody2DefID = inColorBody2DefId;
        // The pattern color is not a parameter, so it is fixed here, the same as in Load.
        colorPatternDefID = "2965"; // DEFAULT pet pattern color if there's a pattern
        colorEyeDefID = inColorEyeDefId;

        eyeDefID = inEyeDefId;
        trait1DefID = inPersonality1DefID;
        trait2DefID = inPersonality2DefID;
        trait3DefID = inPersonality3DefID;
        favoriteFoodDefID = inFavoriteFoodDefID;
        favoriteToyDefID = inFavoriteToyDefID;
    }

    /// <summary>
    /// Leaves inArrayIndex just past the 13 pet fields, so the caller can go on reading the next
    /// record in the same array.
    /// </summary>
    public PetInfo(string[] inData, ref Int32 inArrayIndex)
    {
        Load(inData, ref inArrayIndex);
    }

    protected PetInfo(int inInvId)
    {
        invId = inInvId;
    }

    public PetInfo(PetInfo copy)
    {
        // The direction is from the argument into this new instance.
        copy.CopyInto(this);
    }

    public static PetInfo GetByUserNameAndId(string userName, int petInvId)
    {
        UserInfo userInfo = UserInfo.GetByUserName(userName);
        if (userInfo != null)
        {
            // Returns null when no user has that name.
            return userInfo.GetPetWithInvId(petInvId, true);
        }
        return null;
    }

    public override string LocalizedName
    {
        get
        {
            return _localizedName;
        }

        set
        {
            // A null or empty name, or one not starting with a digit, is stored as it is. For
            // example, "Rex" is kept, while "12" is resolved through PetNameUtils.
            if (string.IsNullOrEmpty(value) || !Char.IsDigit(value[0]))
            {
                _localizedName = value;
            }
            else
            {
                _localizedName = PetNameUtils.GetLocalizedName(value);
            }
        }
    }

    /// <summary>
    /// Static and shared by CreateRandom and CreateDefault, with one id per call. The first pet
    /// gets -100000 and the next gets -100001.
    /// </summary>
    private static int __tempIdCounter = -100000;

    public static PetInfo CreateRandom()
    {
        var p = new PetInfo(__tempIdCounter--);

        p.SetRandomDef();
        p.SetRandomLook();

        // Writes the backing field directly, so the generated name skips the digit check in the
        // setter.
        p._localizedName = PetNameUtils.GenerateRandomName();

        return p;
    }

    public void SetRandomDef()
    {
        AvatarDef avatarDef = ChartDataObject<AvatarDef, PetChartData>.instance.GetRandomAvailablePetDef();
        defID = avatarDef.defID;
    }

    public void SetRandomLook()
    {
        colorBody1DefID = ChartDataObject<ColorDef, ColorChartData>.GetRandomDef().defID;
        colorBody2DefID = ChartDataObject<ColorDef, ColorChartData>.GetRandomDef().defID;
        colorPatternDefID = ChartDataObject<ColorDef, ColorChartData>.GetRandomDef().defID;
        colorEyeDefID = ChartDataObject<ColorDef, ColorChartData>.GetRandomDef().defID;
        patternDefID = "1990";
        // Random.Range with ints excludes the upper bound, so the index stays in range for a
        // non-empty list. An empty list yields index 0, and indexing it throws.
        eyeDefID = ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.instance.PetUserEyeList[UnityEngine.Random.Range(0, ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.instance.PetUserEyeList.Count)].defID;
    }
    
    public void Load(string[] inData)
    {
        Int32 dataArrayIndex = 0;
        Load(inData, ref dataArrayIndex);
    }

    /// <summary>
    /// Reads 13 fields in a fixed order and advances the shared index. The toy field comes before
    /// the food field here, while the field constructor takes food before toy. A non-numeric id or
    /// timestamp makes Parse throw FormatException partway through.
    /// </summary>
    public void Load(string[] inData, ref Int32 inArrayIndex)
    {
        invId = Int32.Parse(inData[inArrayIndex++]);
        defID = inData[inArrayIndex++];
        LocalizedName = inData[inArrayIndex++];
        dateCreated = EpochUtils.UnixTimeStampToDateTime(Int64.Parse(inData[inArrayIndex++]));
        colorBody1DefID = inData[inArrayIndex++];
        colorBody2DefID = inData[inArrayIndex++];
        colorEyeDefID = inData[inArrayIndex++];
        eyeDefID = inData[inArrayIndex++];
        trait1DefID = inData[inArrayIndex++];
        trait2DefID = inData[inArrayIndex++];
        trait3DefID = inData[inArrayIndex++];
        favoriteToyDefID = inData[inArrayIndex++];
        favoriteFoodDefID = inData[inArrayIndex++];

        colorPatternDefID = "2965"; // DEFAULT pet pattern color if there's a pattern
    }

    public static PetInfo CreateDefault(string inAvatarDefID)
    {
        AvatarDef inPetDef = ChartDataObject<AvatarDef, PetChartData>.GetDefWithDefID(inAvatarDefID, true);
        // Returns null for an unknown def id.
        if (inPetDef != null)
        {
            return CreateDefault(inPetDef);
        }

        return null;
    }

    public static PetInfo CreateDefault(AvatarDef inDef)
    {
        PetInfo p = new PetInfo(__tempIdCounter--);
        // The local clock is used. Pets built from data take their time from a Unix timestamp
        // instead.
        p.dateCreated = DateTime.Now;
        p.DefaultLook(inDef);
        // Goes through the setter after the lookup, so a localized string that starts with a digit
        // is resolved again.
        p.LocalizedName = LocalizationChartData.GetString(inDef.localizedNameID);
        return p;
    }

    public void DefaultLook(AvatarDef inPetDef)
    {
        defID = inPetDef.defID;
        colorBody1DefID = inPetDef.colorBody1DefID;
        colorBody2DefID = inPetDef.colorBody2DefID;
        colorPatternDefID = inPetDef.colorPatternDefID;
        colorEyeDefID = inPetDef.colorEyeDefID;
        eyeDefID = inPetDef.defaultEyeDefID;
        patternDefID = inPetDef.defaultPatternDefID;
        hasEyelashes = false;
    }

    public override string ToBase64String(List<ClothingInfo> forcedClothingList = null)
    {
        MemoryStream m = new MemoryStream();
        BinaryWriter bw = new BinaryWriter(m);

        // Any missing required field gives an empty string and nothing is encoded. patternDefID is
        // the only optional field.
        if (LocalizedName == null || defID == null ||
            colorBody1DefID == null || colorBody2DefID == null || colorPatternDefID == null ||
            colorEyeDefID == null || eyeDefID == null ||
            trait1DefID == null || trait2DefID == null || trait3DefID == null ||
            favoriteToyDefID == null || favoriteFoodDefID == null)
        {
            return String.Empty; // one of the referenced defIDs were null, this pet info is in an invalid state
        }

        bw.Write(LocalizedName);
        // Every id is written as an Int32, so each must parse as an integer, or Parse throws.
        bw.Write(Int32.Parse(defID));

        bw.Write(Int32.Parse(colorBody1DefID));
        bw.Write(Int32.Parse(colorBody2DefID));
        bw.Write(Int32.Parse(colorPatternDefID));
        bw.Write(Int32.Parse(colorEyeDefID));

        bw.Write(Int32.Parse(eyeDefID));
        if (patternDefID != null)
        {
            bw.Write(Int32.Parse(patternDefID));
        }
        else
        {
            // -1 marks "no pattern", and FromBase64String turns it back into null.
            bw.Write(-1);
        }
        bw.Write(hasEyelashes);

        bw.Write(Int32.Parse(trait1DefID));
        bw.Write(Int32.Parse(trait2DefID));
        bw.Write(Int32.Parse(trait3DefID));
        bw.Write(Int32.Parse(favoriteToyDefID));
        bw.Write(Int32.Parse(favoriteFoodDefID));

        //accessories
            List<ClothingInfo> clothes = new List<ClothingInfo>();
            // A list passed in replaces the equipped accessories entirely.
            if (forcedClothingList == null)
            {
                clothes = GetEquippedAccessories();
            }
            else
            {
                clothes = forcedClothingList;
            }
            
            if (clothes != null)
            {
                // The count is a single byte, and the reader reads it with ReadByte. Each
                // accessory that follows is five Int32 values: its def id and then four color ids.
                bw.Write((byte)clothes.Count);
                for (Int32 i = 0; i < clothes.Count; ++i)
                {
                    bw.Write(Int32.Parse(clothes[i].def.defID));
                    bw.Write(Int32.Parse(clothes[i].color1DefID));
                    bw.Write(Int32.Parse(clothes[i].color2DefID));
                    bw.Write(Int32.Parse(clothes[i].color3DefID));
                    bw.Write(Int32.Parse(clothes[i].color4DefID));
                }
            }
            else
            {
                bw.Write((byte)0);
            }

        return Convert.ToBase64String(m.GetBuffer());
    }

    public static PetInfo FromBase64String(string inString, out List<ClothingInfo> outAccessories)
    {
        MemoryStream stream = new MemoryStream(Convert.FromBase64String(inString));
        BinaryReader br = new BinaryReader(stream);

        // The decoded pet gets invId -999, not a counter id. Stored ids are not part of the blob.
        PetInfo pet = new PetInfo(-999);

        pet.LocalizedName = br.ReadString();
        pet.defID = br.ReadInt32().ToString();

        pet.colorBody1DefID = br.ReadInt32().ToString();
        pet.colorBody2DefID = br.ReadInt32().ToString();
        pet.colorPatternDefID = br.ReadInt32().ToString();
        pet.colorEyeDefID = br.ReadInt32().ToString();

        pet.eyeDefID = br.ReadInt32().ToString();
        string patternStr = br.ReadInt32().ToString();
        // Reverses the -1 marker written by ToBase64String.
        if (patternStr == "-1")
        {
            pet.patternDefID = null;
        }
        else
        {
            pet.patternDefID = patternStr;
        }
        pet.hasEyelashes = br.ReadBoolean();

        pet.trait1DefID = br.ReadInt32().ToString();
        pet.trait2DefID = br.ReadInt32().ToString();
        pet.trait3DefID = br.ReadInt32().ToString();
        pet.favoriteToyDefID = br.ReadInt32().ToString();
        pet.favoriteFoodDefID = br.ReadInt32().ToString();

        outAccessories = new List<ClothingInfo>();
        byte numOutfits = br.ReadByte();
        for (int i = 0; i < numOutfits; i++)
        {
            ClothingInfo outfit = new ClothingInfo();
            // Accessory defs are looked up in the pet accessory chart. Colors come back as the
            // string form of the stored integers.
            outfit.def = ChartDataObject<AvatarAccessoryDef, PetAccessoryChartData>.GetDefWithDefID(br.ReadInt32().ToString(), true);
            outfit.color1DefID = br.ReadInt32().ToString();
            outfit.color2DefID = br.ReadInt32().ToString();
            outfit.color3DefID = br.ReadInt32().ToString();
            outfit.color4DefID = br.ReadInt32().ToString();
            outAccessories.Add(outfit);
        }

        return pet;
    }

    public override void CopyInto(ItemInfo inCopy)
    {
        // Adds the pet-only fields after the ActorInfo copy. inCopy must be a PetInfo, or the cast
        // throws.
        base.CopyInto(inCopy);
        var copy = ((PetInfo)inCopy);
        copy.dateCreated = dateCreated;
        copy.trait1DefID = trait1DefID;
        copy.trait2DefID = trait2DefID;
        copy.trait3DefID = trait3DefID;
        copy.favoriteToyDefID = favoriteToyDefID;
        copy.favoriteFoodDefID = favoriteFoodDefID;
    }
}
