/*
 * Serializable settings holding an ID (empty by default), an animation object, avatar animation
 * names defaulting to "Slide", timed effects and a kickOff effect.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InteractiveSlideAnimation
{
    public string ID;
    public GameObject animationObject;
    public List<string> avatarAnimations = new List<string> { "Slide" };
    public List<InteractiveSlideEffect> effects = new List<InteractiveSlideEffect>();
    public InteractiveSlideEffect kickOff;

    public InteractiveSlideAnimation()
    {
        ID = string.Empty;
    }
}
