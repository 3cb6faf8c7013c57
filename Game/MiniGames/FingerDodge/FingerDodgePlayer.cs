/*
 * The player's marker. On waking it registers with the game manager, hides its trail and stores
 * its starting position for ResetPlayer. Touching any collider whose object name contains Phantom
 * ends the run through gameManager.Failure. Before that, it finds which spawned pattern holds the
 * collider and stores that pattern's name, minus the (Clone) suffix, in CollidingObjectName.
 */
namespace MiniGames.FingerDodge {
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FingerDodgePlayer : MiniGameObject
{
	private FingerDodgeGameManager gameManager;

	public GameObject trail;
	
	private Vector3 startPos;
	private string collidingObjectName = "None";

	public string CollidingObjectName
    {
		get{ return collidingObjectName; }
		set{ collidingObjectName = value; }
	}

	public override void MAwake()
	{
		base.MAwake();
		gameManager = MiniGameBase<FingerDodgeGameManager, FingerDodgeData>.instance;
		gameManager.Player = this;
		trail.SetActive(false);
		startPos = transform.position;
	}

	private void OnTriggerEnter2D(Collider2D inCollider)
	{
        if (inCollider.gameObject.name.Contains("Phantom"))
        {
            List<Transform> objs = gameManager.ObjectSpawner.SpawnedObjects;
            Transform hitObj = inCollider.transform;
            for (int i = 0; i < objs.Count; i++)
            {
                if (hitObj.IsChildOf(objs[i].transform))
                {
                    collidingObjectName = objs[i].transform.name.Replace("(Clone)", string.Empty);
                    // The impact sound plays only if the pattern contains an obstruction
                    // component.
                    FingerDodgeObstructions fdObs = objs[i].transform.GetComponentInChildren<FingerDodgeObstructions>();
                    if (fdObs != null)
                    {
                        FingerDodgeAudio.PlayImpactSFX();
                    }
                    // Setting i to the count ends the loop at the first match.
                    i = objs.Count;
                }
            }

            // Called even when no spawned pattern matches; the stored name then keeps its previous
            // value.
            gameManager.Failure();
        }
	}



	/// <summary>
	/// Must be run through StartCoroutine for the delay to take effect.
	/// </summary>
	public IEnumerator TurnOnTrail()
	{
		//Turns on trail after short delay to allow for easing to done
		yield return new WaitForSeconds(0.2f);
		trail.SetActive(true);
	}
	
	public void ResetPlayer()
	{
		trail.SetActive(false);
		transform.position = startPos;
	}

	public void CleanupPlayer()
	{

	}
}
}
