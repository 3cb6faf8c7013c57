/*
 * Maps creature types to user-data keys and reads or writes per-creature counts, capture flags and
 * a reward-redeemed flag. Two switch lookups turn a CreatureType into a key, one for counts and
 * one for captures. Types missing from a switch yield null, and every caller then returns 0 or
 * false on reads and skips the write. The redeemed flag instead uses one key for all creatures,
 * with the creature type's enum index as the bit number.
 */
using UnityEngine;

using MiniGames.TouchPool;
using MiniGames;

namespace MiniGameUserData
{
	public static class TouchPool
	{	
#region Get Counts

		/// <summary>
		/// Returns null for any CreatureType not in the switch, which callers treat as having no
		/// stored count.
		/// </summary>
		private static string GetCreatureCountDefID(CreatureType inCreatureType)
		{
			string statDefID = null;
			
			switch(inCreatureType)
			{
				case CreatureType.HermitCrab:
					statDefID = "34770";
					break;
				case CreatureType.HorseshoeCrab:
					statDefID = "34775";
					break;
				case CreatureType.Ray:
					statDefID = "34772";
					break;
				case CreatureType.SeaSlug:
					statDefID = "34771";
					break;
				case CreatureType.SeaStar:
					statDefID = "34769";
					break;
				case CreatureType.SeaUrchin:
					statDefID = "34774";
					break;
			}
			
			return statDefID;
		}
        /// <summary>
        /// Same null-for-unmapped rule as the count lookup, but it returns the capture keys; it is
        /// public, so other code can reach the raw key.
        /// </summary>
        public static string GetCreatureCapturedDefID(CreatureType inCreatureType)
		{
			string statDefID = null;
			
			switch(inCreatureType)
			{
				case CreatureType.HermitCrab:
					statDefID = "35020";
					break;
				case CreatureType.HorseshoeCrab:
					statDefID = "35021";
					break;
				case CreatureType.Ray:
					statDefID = "35018";
					break;
				case CreatureType.SeaSlug:
					statDefID = "35019";
					break;
				case CreatureType.SeaStar:
					statDefID = "35022";
					break;
				case CreatureType.SeaUrchin:
					statDefID = "35023";
					break;
			}
			
			return statDefID;
		}

 		public static int GetCreatureCount(CreatureType inCreatureType)
		{
			int count = 0;
			
			string statDefID = GetCreatureCountDefID(inCreatureType);
			if(statDefID != null)
			{	
				count = Shared.GetUserData(statDefID);
			}
			
			return count;
		}
		
		public static void IncrementCreatureCount(CreatureType inCreatureType)
		{
			string statDefID = GetCreatureCountDefID(inCreatureType);
			if(statDefID != null)
			{
				Shared.SetUserData(statDefID, 1, true);
			}
		}
        
        /// <summary>
        /// Returns the whole stored capture value for the type rather than a single bit, or 0 when
        /// the type has no key.
        /// </summary>
        public static int GetCreatureCapturesValue(CreatureType inCreatureType)
        {
			string statDefID = GetCreatureCapturedDefID(inCreatureType);
			if(statDefID != null)
			{
				return Shared.GetUserData(statDefID);
			}
            return 0;
        }
        /// <summary>
        /// inCreatureID is the bit index within the type's capture value, so each creature of a
        /// type takes one bit.
        /// </summary>
        public static bool GetCreatureCaptured(CreatureType inCreatureType, int inCreatureID)
        {
			string statDefID = GetCreatureCapturedDefID(inCreatureType);
			if(statDefID != null)
			{
				return Shared.GetUserDataBit(statDefID, inCreatureID);
			}
			return false;
        }
		public static void SetCreatureCaptured(CreatureType inCreatureType, int inCreatureID)
		{
			string statDefID = GetCreatureCapturedDefID(inCreatureType);
			if(statDefID != null)
			{
				Shared.SetUserData(statDefID, inCreatureID, true);
			}
		}
		
		/// <summary>
		/// All creature types share this one key; the bit is whatever index EnumValueToIndex gives
		/// for the type.
		/// </summary>
		public static bool GetCreatureRewardRedeemed(CreatureType inCreatureType)
		{
			return Shared.GetUserDataBit("35080", EnumListAttribute.EnumValueToIndex<CreatureType>(inCreatureType));
		}
		
		public static void SetCreatureRewardRedeemed(CreatureType inCreatureType)
		{
			Shared.SetUserData("35080", EnumListAttribute.EnumValueToIndex<CreatureType>(inCreatureType), true);
		}

#endregion

	}
}
