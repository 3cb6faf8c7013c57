/*
 * MonoBehaviour with a single public Texture2D field for a shop icon.
 */
using UnityEngine;

public class DenMusic : MonoBehaviour
{
    public Texture2D shopIcon;
}
