/*
 * Shows the drop button lit or unlit by shifting its renderer's texture offset: true selects
 * offset (0,0), false shifts by half the texture width. Claw3DGameManager lights it while the
 * crane is steerable.
 */
using UnityEngine;
using MiniGames;

public class ClawButtonBlink : MonoBehaviour
{

    private void Start()
    {
        ResetButtonBlink();
    }
    public void SetButtonLight(bool inMode)
    {
        if (inMode)
        {
            GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, 0);
        }
        else
        {
            GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.5f, 0);
        }
    }

    // called to set the blinking mode
    public void SetBlink(bool inOn)
    {
        
    }

    public void ResetButtonBlink()
    {
        
    }

    private void Update()
    {
        
    }
}
