/*
 * Declares a ScriptableObject asset type with no members of its own.
 */
using UnityEngine;

public class MovieData : ScriptableObject
{
}
