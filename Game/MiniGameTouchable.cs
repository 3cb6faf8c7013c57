using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Consistent event firing for MiniGame input
/// </summary>
[System.Serializable]
public class MinigameObjectTouchedEvent : UnityEvent<Collider, Vector3, bool>
{}

[System.Serializable]
public class MinigameObjectReleasedEvent : UnityEvent<GameObject>
{}
