/*
 * Chart of pets that reuses AvatarDef, with bundles under Avatars/. The pet shop list comes from
 * list def "28525" and is cached after its first read. AvailablePetDefs filters that list by
 * IsAvailableToBuy on every read, and GetRandomAvailablePetDef picks from the filtered result.
 */
using UnityEngine;
using System.Collections.Generic;

public class PetChartData : ChartDataObject<AvatarDef, PetChartData>
{
    #region Member fields

    [System.NonSerialized]
    private List<AvatarDef> _petShopList;

    #endregion

    #region Common Functionality

    override public string BundleRoot
    {
        get
        {
            return "Avatars/";
        }
    }

    public List<AvatarDef> PetShopList
    {
        get
        {
            if (_petShopList == null)
            {
                _petShopList = ListChartData.GetGenericListWithDefID <AvatarDef>((inDef)=> { return PetChartData.GetDefWithDefID(inDef); }, "28525");
            }
            return _petShopList;
        }
    }
    
    public List<AvatarDef> AvailablePetDefs
    {
        get
        {
            List<AvatarDef> pets = new List<AvatarDef>();
            for (int i = 0, imax = PetShopList.Count; i < imax; ++i)
            {
                AvatarDef petDef = PetShopList[i];
                if (petDef.IsAvailableToBuy)
                {
                    pets.Add(petDef);
                }
            }

            return pets;
        }
    }
    /// <summary>
    /// Returns null when no pet can be bought. Otherwise Random.Range, whose upper bound is
    /// exclusive, gives each available pet an equal chance; with three pets, for example, the index
    /// is 0 to 2.
    /// </summary>
    public AvatarDef GetRandomAvailablePetDef()
    {
        List<AvatarDef> pets = AvailablePetDefs;

        if (pets.Count <= 0)
            return null;

        int index = UnityEngine.Random.Range(0, pets.Count);

        return pets[index];
    }

    #endregion
}
