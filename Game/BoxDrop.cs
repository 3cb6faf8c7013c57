/*
 * Shows the sugar boxes in random order: DropBoxes starts a coroutine and shows the flavor text,
 * and the coroutine shuffles the shared cc.sugarBoxes array in place and then activates each box
 * after a random delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniGames.CottonCandy;
using UnityEngine;

public class BoxDrop : MonoBehaviour
{
	public CottonCandy_GM cc;

	private void DropBoxes()
	{
		StartCoroutine(ActiveBox());
		cc.flavorText.SetActive(true);
	}

	private void PlaySpinnerCottonEnter()
	{
		CottonCandyAudio.PlaySpinnerCottonEnter();
	}

	private IEnumerator ActiveBox()
	{
		for (int j = 0; j < cc.sugarBoxes.Length; j++)
		{
			// Integer Random.Range excludes its upper bound, so each slot j swaps with a slot from
			// j to Length minus 1.
			int swapIndex = UnityEngine.Random.Range(j, cc.sugarBoxes.Length);
			GameObject box = cc.sugarBoxes[j];
			cc.sugarBoxes[j] = cc.sugarBoxes[swapIndex];
			cc.sugarBoxes[swapIndex] = box;
		}
		for (int i = 0; i < cc.sugarBoxes.Length; i++)
		{
			cc.sugarBoxes[i].SetActive(true);
			yield return new WaitForSeconds(UnityEngine.Random.Range(cc.minRand, cc.maxRand));
		}
	}
}
