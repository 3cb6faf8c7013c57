using UnityEngine;

public class CameraBackground : MonoBehaviour 
{
    /// <summary>
    /// Will persist through scenes into the game, destroyed on exit of game.
    /// </summary>
    public static CameraBackground instance { get; private set; }

    void Awake()
    {
        // The first instance persists across scene loads, and any later copy destroys itself.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        // Cleared only by the kept instance, so a destroyed duplicate leaves it intact.
        if (instance == this)
        {
            instance = null;
        }
    }
}
