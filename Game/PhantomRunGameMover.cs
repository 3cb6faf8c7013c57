/*
 * Moves its object along +x at a speed that eases toward targetSpeed, and keeps its starting
 * position so a restart can return it there.
 */
using UnityEngine;

public class PhantomRunGameMover : MonoBehaviour
{    
    //public fields
    public float speed;
    public float targetSpeed = 4.0f;
    public float accelerationPerSecond = 3.0f;

    //private fields
    private bool  _running;
    private Vector3 _startPos;

    // Use this for initialization
    void Start()
    {
        _running  = false;
        _startPos = this.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        if(_running)
        {
            float targetAccel = accelerationPerSecond * Time.deltaTime;
            // Speed moves toward targetSpeed by at most accelerationPerSecond per second and is
            // clamped so it never overshoots; going from 4 to 7 at 3 per second takes one second.
            if (speed > targetSpeed)
            {
                speed -= targetAccel;
                speed  = Mathf.Max(speed, targetSpeed);
            }
            else
            {
                speed += targetAccel;
                speed  = Mathf.Min(speed, targetSpeed);

            }

            this.transform.Translate(Vector3.right * speed * Time.deltaTime);
        }  
    }
 
    public void StartMoving()
    {
        // Starting jumps straight to targetSpeed with no ramp.
        speed    = targetSpeed;
        _running = true;
    }

    public void StartMoving(float inStartSpeed)
    {
        targetSpeed = inStartSpeed;

        StartMoving();
    }

    public void StopMoving()
    {
        speed    = 0.0f;
        _running = false;
    }

    public void PauseMoving()
    {
        // Pausing keeps speed, so resuming continues at the same speed; StopMoving zeroes it.
        _running = false;
    }

    public void ResumeMoving()
    {
        _running = true;
    }
    
    public void Restart()
    {
        StopMoving();

        this.transform.position = _startPos;
    }
}
