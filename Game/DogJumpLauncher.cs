/*
 * Moves a dog along a jump arc after an upward mouse swipe. While idle, each left-button press
 * adds to an energy total; on release an upward swipe fixes the start and end points from the
 * dog's position and that total, then sets isLaunched. From then on, every frame slides the dog
 * toward the end and sets its height from its progress along the way.
 */
using UnityEngine;

public class DogJumpLauncher : MonoBehaviour
{
    public GameObject dogObj;
    public float dogMult = 5f;
    public float dogEnergy = 2;
    public float dogEnergyFinal;
    public float dogSpeed = 1f;
    public float transTime;
    public float dogLaunchHeight;

    private float _endPositionX;
    private float _endPositionY;
    private float _startPositionX;
    private float _startPositionY;
    private bool isLaunched;
    private Vector2 firstPressPos;
    private Vector2 secondPressPos;
    private Vector2 currentSwipe;
    public DogJumpReset newPet;

    public void Update()
    {
        // Shadows the dogObj field: the dog always comes from newPet, whose dogPrefab must already
        // be assigned.
        GameObject dogObj = newPet.dogPrefab.gameObject;

        if (isLaunched)
        {
            Vector3 dogPos = dogObj.transform.position;
            dogPos.x = Mathf.MoveTowards(dogPos.x, _endPositionX, dogSpeed * Time.deltaTime);
            float progress = Mathf.InverseLerp(_startPositionX, _endPositionX, dogPos.x);

            // The peak is twice the sum, e.g. startY 1 and height 0.5 give 3; both halves meet
            // there at progress 0.5.
            float parabolaCenter = (_startPositionY + dogLaunchHeight) * 2f;
            if (progress < 0.5f)
            {
                dogPos.y = Mathf.Lerp(_startPositionY, parabolaCenter, progress * 2f);
            }
            else
            {
                dogPos.y = Mathf.Lerp(parabolaCenter, _endPositionY, (progress - 0.5f) * 2f);
            }
            dogObj.transform.position = dogPos;
        }
        else if (!isLaunched)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Presses accumulate, e.g. two presses with dogEnergy 2 give 4.
                this.dogEnergyFinal = this.dogEnergyFinal + this.dogEnergy;
                Debug.Log(this.dogEnergyFinal);

                firstPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            }
            if (Input.GetMouseButtonUp(0))
            {
                secondPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                // A tap with no movement gives a zero vector, which Normalize leaves at zero, so
                // no direction branch matches.
                currentSwipe = new Vector2(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);
                //Normalize the 2d vector
                currentSwipe.Normalize();

                //swipe upwards
                if (currentSwipe.y > 0 && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
                {
                    _startPositionX = dogObj.transform.position.x;
                    _startPositionY = dogObj.transform.position.y;

                    // The distance is total energy times dogMult, e.g. 4 * 5 = 20 units, landing
                    // 0.7 below the start.
                    _endPositionX = _startPositionX + this.dogEnergyFinal * this.dogMult;
                    _endPositionY = _startPositionY - 0.7f;
                    // Nothing here clears isLaunched, so swipes are ignored once the dog has
                    // launched.
                    isLaunched = true;
                }
                //swipe down
                if (currentSwipe.y < 0 && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
                {
                    Debug.Log("down swipe");
                }
                //swipe left
                if (currentSwipe.x < 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
                {
                    Debug.Log("left swipe");
                }
                //swipe right
                if (currentSwipe.x > 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
                {
                    Debug.Log("right swipe");
                }
            }
        }
    }
}
