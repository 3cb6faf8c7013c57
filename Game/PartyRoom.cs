/*
 * At start, turns on partyElementsEnable and turns off partyElementsDisable when the current level
 * is a party, and does the reverse otherwise.
 */
using FENSANOR;
using UnityEngine;

[ManagedBehaviourManager("PartyManager")]
public class PartyRoom : ManagedBehaviour
{
    public GameObject[] partyElementsEnable;
    public GameObject[] partyElementsDisable;

    public override void MStart()
	{
        base.MStart();
        // Read once in MStart, so the elements are set a single time per start.
        bool isParty = LevelBase.instance.isParty;
        for( int i = 0; i < partyElementsEnable.Length; i++ )
        {
            GameObject go = partyElementsEnable[ i ];
            CoreSharedUtils.SetActive( go, isParty );
        }
        for( int i = 0; i < partyElementsDisable.Length; i++ )
        {
            GameObject go = partyElementsDisable[ i ];
            CoreSharedUtils.SetActive( go, !isParty );
        }
	}

}
