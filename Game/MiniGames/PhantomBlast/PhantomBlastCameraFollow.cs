/*
 * Declares an empty MiniGameObject subclass with no behaviour of its own.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast {
  public class PhantomBlastCameraFollow : MiniGameObject {
    
  }
}
