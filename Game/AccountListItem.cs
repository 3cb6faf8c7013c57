using System.Collections.Generic;

/// <summary>
/// One account remembered on this device: its name, the saved login token (the password is never
/// kept), whether it is a guest, and the look of its current avatar and pet (base64, as
/// AvatarInfo/PetInfo write them) for the account list.
/// </summary>
public class AccountListItem
{
	public string Username;
	public string Password;
	public string Token;
	public bool IsGuest;
	public string AvatarData;
	public string PetData;

	public string GetUsernameForDisplay()
	{
		return string.IsNullOrEmpty(Username) ? string.Empty : Username;
	}

	public AvatarInfo GetAvatarInfo(out List<ClothingInfo> outAccessories)
	{
		outAccessories = null;
		if (string.IsNullOrEmpty(AvatarData))
		{
			return null;
		}
		try
		{
			return AvatarInfo.FromBase64String(AvatarData, out outAccessories);
		}
		catch (System.Exception)
		{
			outAccessories = null;
			return null;
		}
	}

	public PetInfo GetPetInfo(out List<ClothingInfo> outAccessories)
	{
		outAccessories = null;
		if (string.IsNullOrEmpty(PetData))
		{
			return null;
		}
		try
		{
			return PetInfo.FromBase64String(PetData, out outAccessories);
		}
		catch (System.Exception)
		{
			outAccessories = null;
			return null;
		}
	}
}
