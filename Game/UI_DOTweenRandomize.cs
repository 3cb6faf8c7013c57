/*
 * On enable, looks up the DOTween tweens registered under inTweenID and outTweenID and gives each
 * one a fresh random start delay between delayMin and delayMax, so tweens sharing an ID start
 * staggered. An ID of "" or "0" skips its lookup, and the list from the last lookup (empty at
 * first) is randomized again instead.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;


[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_DOTweenRandomize : ManagedBehaviour
{
    public float delayMin;
    public float delayMax;

    public string inTweenID;
    public string outTweenID;

    List<Tween> _tweensIn = new List<Tween>();
    List<Tween> _tweensOut = new List<Tween>();

    
    

    public override void MOnEnable()
    {
        base.MOnEnable();

        if(inTweenID != string.Empty && inTweenID != "0")
        {
            _tweensIn = DOTween.TweensById(inTweenID);

        }

        if(outTweenID != string.Empty && outTweenID != "0")
        {
            _tweensOut = DOTween.TweensById(outTweenID);
        }

            

        Randomize(_tweensIn);


        Randomize(_tweensOut);
    }

    void Randomize(List<Tween> tweens)
    {
        if(tweens == null) return;
        for(int i = 0; i < tweens.Count; ++i)
        {
            if(tweens[i] != null)
            {
                float delay = Random.Range(delayMin, delayMax);

                tweens[i].SetDelay(delay);


            }
        }
     

    }
}
