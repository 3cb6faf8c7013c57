/*
 * Preload scope: None 0, LoginAndWorld 10 or WorldOnly 20.
 */
using UnityEngine;

public enum PreloadType
{
    None            = 0,
    LoginAndWorld   = 10,
    WorldOnly       = 20
}
