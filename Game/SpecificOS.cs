/*
 * Serializable OS filter: None 0, iOS 1 or Android 2.
 */
using System;
using UnityEngine;

[Serializable]
public enum SpecificOS
{
   None = 0,
   iOS = 1,
   Android = 2
}
