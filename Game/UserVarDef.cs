/*
 * Defines a user variable's kind. The integer Type column is cast onto EVarType, from 0 for
 * ANY_VALUE through 3 for HIGHEST_SCORE.
 */
using UnityEngine;
using System;

[Serializable]
public class UserVarDef : BaseDef
{
  public enum EVarType
  {
    ANY_VALUE,
    COUNTER,
    BIT_FIELD,
    HIGHEST_SCORE
  }

  public EVarType type;

  public UserVarDef()
  {
  }

  public override void LoadEntry()
  {
    base.LoadEntry();

    type = (EVarType)LoadInt("Type");
  }
}
