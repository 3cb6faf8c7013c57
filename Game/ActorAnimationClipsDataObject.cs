using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a bundled animation-group object and lists its clips; an actor copies each clip into
/// the slot of its animator override controller that has the same clip name.
/// </summary>
public class ActorAnimationClipsDataObject : MonoBehaviour
{
	public List<AnimationClip> animationClips = new List<AnimationClip>();
}
