/*
 * Sends pet purchase, recycle, switch and rename requests through NetworkManager.MakeRequest.
 * Inventory ids are converted to text and string def ids are passed unchanged.
 */
using UnityEngine;

/*
 * This file is for requests the client makes to the server.
 */
public static class PetXtHandler
{
	/// <summary>
	/// The eight arguments follow the parameter order. The ToString calls on parameters that are
	/// already strings leave their values as they are.
	/// </summary>
	public static void BuyPet(string inStoreDefID, string inPetDefID, string inNameDefId1, string inNameDefId2, string inColorBody1Index, string inColorBody2Index, string inColorEyeDefId, string inEyeDefId)
    {
        NetworkManager.MakeRequest("pb", new string[] { inStoreDefID, inPetDefID, inNameDefId1, inNameDefId2, inColorBody1Index.ToString(), inColorBody2Index.ToString(), inColorEyeDefId.ToString(), inEyeDefId }, true, false, true);
	}

	public static void RecyclePet(int inPetInvId)
	{
		NetworkManager.MakeRequest("pr", new string[]{inPetInvId.ToString()}, true, false, true);
 	}

	public static void SwitchPet(int inPetInvId)
	{
        NetworkManager.MakeRequest("ps", new string[]{inPetInvId.ToString()}, true, false, true);
	}

	/// <summary>
	/// Sends the pet id first, then the two name def ids in the same order BuyPet uses for its name
	/// ids.
	/// </summary>
	public static void RequestPetRename(int petID, string nameDefID1, string nameDefID2)
	{
		NetworkManager.MakeRequest ("prn", new string[3] { petID.ToString(), nameDefID1, nameDefID2 }, true, false, true);
	}
}
