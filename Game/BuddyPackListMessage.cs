/*
 * Reads a buddy count at field 2, then for each buddy a name, an integer level and an optional
 * crest, adding them to Buddies in wire order.
 */
using System.Collections.Generic;

public class BuddyPackListMessage : XtMessage
{

	public BuddyPackListMessage (string[] inData) : base (inData, true)
	{
		int i = 2;
		int numBuddies = int.Parse (inData [i++]);
		Buddies = new List<Buddy> ();

		for (int x = 0; x < numBuddies; x++) {
			Buddy buddy = new Buddy ();
			buddy.name = inData [i++];
			buddy.level = int.Parse (inData [i++]);

			// A "0" means no crest and uses up one field; otherwise PackCrestInfo reads its own
			// fields and moves i past them.
			if (inData[i] != "0") {
				buddy.crest = new PackCrestInfo(inData, ref i);
			} else {
				++i;
			}
			
			Buddies.Add (buddy);
		}


	}

	public List<Buddy> Buddies { get; private set; }

	public class Buddy
	{
		public string name;
		public int level;
		public PackCrestInfo? crest;
	}
}
