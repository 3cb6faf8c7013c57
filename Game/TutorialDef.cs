/*
 * Describes one tutorial entry: a game object ID, popup localization and texture references, a
 * highlight reference, and a NextTutorial ID. LoadEntry reads each after the base fields, with
 * "Missing" as the fallback for every string.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialDef : BaseDef
{
  public string GameObjectID;
  public string PopupLocalizationRef;
  public string PopupTextureRef;
  public string HighlightRef;
  public string NextTutorial;
  
  public TutorialDef( )
  {
  }

  public override void LoadEntry( )
  {
    base.LoadEntry( );

    GameObjectID            = LoadString("GameObjectID", "Missing");
    PopupLocalizationRef    = LoadString("PopupLocalizationRef", "Missing");
    PopupTextureRef         = LoadString("PopupTextureRef", "Missing");
    HighlightRef            = LoadString("HighlightRef", "Missing");
    NextTutorial            = LoadString("NextTutorial", "Missing");
    
  }
}
