/*
 * Base behaviour for obstacles, plus a serializable min-max range used for random delays. MStart
 * turns off shadows on every child renderer, keeps the first renderer as meshObject, hides the
 * ambient effects and picks a random delay. MUpdate runs only while the game has started and that
 * renderer is visible. Each time the delay runs out, it shows every ambient effect for 1.5 seconds
 * and picks a new delay. The static pauseMovement and speedScaleMultiplier are shared by all
 * obstacles; the spawner writes the multiplier each frame.
 */
namespace MiniGames.FingerDodge {
using System;
using System.Collections;
using UnityEngine;
using MiniGames.LongShot;



[Serializable]
public class MinMaxNumber
{
	public float MinNumber = 1.0f;
	public float MaxNumber = 3.0f;

	public float getVal()
	{
		// Float Random.Range includes both ends of the range.
		return UnityEngine.Random.Range(MinNumber, MaxNumber);
	}
}

public class FingerDodgeObstructions : MiniGameObject
{
    public FingerDodgeGameManager gameManager;
	[HideInInspector] public Renderer meshObject;
	public Collider2D[] colliderList;

	public static bool pauseMovement;

	public GameObject[] ambientFx;
	public MinMaxNumber ambientDelayRandom;
	private float ambientDelay;

	public static float speedScaleMultiplier = 1.0f;


	public override void MAwake()
	{
		gameManager = MiniGameBase<FingerDodgeGameManager, FingerDodgeData>.instance;
	}

	public override void MStart()
	{
		base.MStart();
		ambientDelay = ambientDelayRandom.getVal();
		
		//Deactivates ambient fx
		if(ambientFx != null)
		{
			foreach(GameObject fx in ambientFx)
			{
				fx.SetActive(false);
			}
		}

		Renderer[] meshes = GetComponentsInChildren<Renderer>();
		if(meshes != null)
		{
			foreach(Renderer obj in meshes)
			{
				obj.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				obj.receiveShadows = false;
			}

			if(meshes.Length >0){
				meshObject = meshes[0];
			}
		}
    }

	private IEnumerator PauseAmbientFx(float inDelay, GameObject inFx)
	{
		yield return new WaitForSeconds(inDelay);
		
		inFx.SetActive(false);
	}
	private void PlayAmbientFx()
	{
		if(ambientFx != null)
		{
			foreach(GameObject fx in ambientFx)
			{
				fx.SetActive(true);
				StartCoroutine(PauseAmbientFx(1.5f, fx));
			}
		}
	}

	public override void MUpdate()
	{

        // An obstacle with no renderer never runs base.MUpdate, and an off-screen obstacle's
        // effect timer stops counting.
        if(!gameManager.GameStart || meshObject == null || !meshObject.isVisible)
        {
            return;
        }
        base.MUpdate();
		if(ambientDelay <= 0)
		{
			PlayAmbientFx();
			ambientDelay = ambientDelayRandom.getVal();
		}
		else
		{
			ambientDelay -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Disables every collider in colliderList so the obstacle stops registering contacts.
	/// </summary>
	public void TurnOffColliders()
	{
		if(colliderList.Length > 0)
		{
			for(int i = 0; i < colliderList.Length; i++)
			{
				colliderList[i].enabled = false;
			}
		}
	}
} 
}
