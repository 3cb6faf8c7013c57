using UnityEngine;
using DG.Tweening;

/// <summary>
/// Keeps only the base update; the animator field is never assigned here.
/// </summary>
public class InteractiveCharacter : Interactive
{
    private Animator anim;

    public InteractiveCharacter()
    {
    }

    // Update is called once per frame
    public override void MUpdate()
    {
        base.MUpdate();       
    }

}
