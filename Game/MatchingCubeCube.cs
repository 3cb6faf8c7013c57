/*
 * Animates one cube of the matching grid. Highlight shows an outline child and can start a pulse.
 * FixedUpdate then scales the cube between 0.75 and 1.0 while the pulse runs. UnHighlight stops
 * the pulse, resets the scale and hides both outlines. IsHighlighting reports only whether a pulse
 * is running, not whether an outline is shown.
 */
using UnityEngine;
using MiniGames.MatchingCube;

public class MatchingCubeCube : MonoBehaviour {

    /// <summary>
    /// Pulse direction: -1 while shrinking, 1 while growing and 0 when idle. It is multiplied by
    /// _scaleRate on each fixed step.
    /// </summary>
    int _highlight;
    float _scaleRate;
    float _scale;

    public int _textureID;
    public int _id;

	// Use this for initialization
	void Start () {
        // Start resets the pulse, so a pulse requested before Start runs is cleared.
        _highlight = 0;
        _scale = 1.0f;
        _scaleRate = 0.025f;
	}
	
	// Update is called once per frame
	void FixedUpdate () {
	// Pulse cube
        if (_highlight != 0)
        {
            // At 0.025 per step the cube shrinks from 1.0 to 0.75 in 10 steps and grows back in
            // 10, and the sound plays each time it reaches 1.0.
            _scale += _scaleRate * _highlight;
            if (_scale < 0.75f)
            {
                _scale = 0.75f;
                _highlight = 1;
            }
            if (_scale > 1.0f)
            {
                _scale = 1.0f;
                _highlight = -1;
				MatchingCubeAudio.PlayCubePulsate();
            }

            Vector3 scl = transform.localScale;
            scl.x = scl.y = scl.z = _scale;
            transform.localScale = scl;
        }
	}

    // -----------------------------------------------------------------------------------
    public void Highlight(bool localPlayer, bool pulse)
    {
        // If we want to pulse, start at 1.0f and head down
        if (pulse)
        {
            _highlight = -1;
			MatchingCubeAudio.PlayCubePulsate();
        }

        // Yellow marks the local player's selection and green the other's. When pulse is false the
        // cube is outlined but keeps its scale.
        transform.Find(localPlayer ? "Outline_Yellow" : "Outline_Green").gameObject.SetActive(true);
    }
    // -----------------------------------------------------------------------------------
    public void UnHighlight()
    {
        _highlight = 0;
        Vector3 scl = transform.localScale;
        scl.x = scl.y = scl.z = 1.0f;
        transform.localScale = scl;
        _scale = 1.0f;
        transform.Find("Outline_Green").gameObject.SetActive(false);
        transform.Find("Outline_Yellow").gameObject.SetActive(false);
    }

    // -----------------------------------------------------------------------------------
    public bool IsHighlighting()
    {
        return (_highlight != 0);
    }
}
