/*
 * Draws an aiming arrow for the shooter marble that grows with how far the player pulls.
 * UpdateArrow hides the arrow below minArrowLength. Otherwise it turns the pull length into a
 * fraction that sets the arrow's colour, its distance from the marble and the frame of its stretch
 * animation, and it turns the pointer along the pull vector.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class MarblesShotPointer : MonoBehaviour
{
    public Transform shooterMarble;
    public Transform arrowLength;
    public Renderer arrowRenderer;
    public Gradient arrowGradient;
    public Animation stretchAnimation;

    public float minArrowDist = 1.5f;
    public float maxArrowDist = 3f;

    public void UpdateArrow(Vector3 arrowEndPos, float minArrowLength, float maxArrowLength)
    {
        //hide if not pulled
        float mag = arrowEndPos.magnitude;
        if (mag < minArrowLength)
        {
            arrowLength.gameObject.SetActive(false);
        }
        else
        {
            arrowLength.gameObject.SetActive(true);
            transform.position = shooterMarble.transform.position;

            // For example, with lengths 1 and 3 and a pull of 2 this gives 0.5, which puts the
            // arrow at 0.5 × (3 − 1.5) + 1.5 = 2.25. The value is not clamped, so a pull past
            // maxArrowLength gives more than 1.
            float timePto = (mag - minArrowLength) / (maxArrowLength - minArrowLength);
            arrowRenderer.material.color = arrowGradient.Evaluate(timePto);
            arrowLength.transform.localPosition = new Vector3(0, 0,
                timePto * (maxArrowDist - minArrowDist) + minArrowDist);
            stretchAnimation.clip.SampleAnimation(stretchAnimation.gameObject, stretchAnimation.clip.length * timePto);
            transform.rotation = Quaternion.LookRotation(arrowEndPos);
        }
    }
}
