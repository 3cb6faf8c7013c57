/*
 * Parses an outfit count, then for each outfit its own item count followed by that many integer
 * ids. For example, "2","1","7","2","8","9" gives the outfits [7] and [8,9].
 */
using System.Collections.Generic;

public class ClothingOutfitListMessage : XtMessage
{

	public ClothingOutfitListMessage (string[] inData) : base (inData, true)
	{
		int i = 2;
		int numOutfits = int.Parse (inData [i++]);
		Outfits = new List<int[]>();
		for (int j = 0; j < numOutfits; j++) {
			int numItems = int.Parse(inData[i++]);
			int[] currOutfit = new int[numItems];
			for(int k = 0; k < numItems; k++) {
				currOutfit[k] = int.Parse(inData[i++]);
			}
			Outfits.Add(currOutfit);
		}
		
		// The parsed list is pushed to the local user while the message is still being built.
		UserInfo.Me.SetOutfits (Outfits);
	}
	
	public List<int[]> Outfits { get; private set; }


}
