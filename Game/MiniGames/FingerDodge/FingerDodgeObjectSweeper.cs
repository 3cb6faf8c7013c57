/*
 * Swings rotateObject back and forth about its z axis between startDirection and startDirection
 * plus sweepDistance degrees (minus, when counterClockwise), with an optional pause at each end.
 * MStart sets the starting angle and, when startWithDelay is set and pauseDelay is positive,
 * begins with a pause. MUpdate first counts down any pause. It then rotates at spinSpeed times the
 * shared speed multiplier, in degrees per second, and tracks the signed progress of the current
 * leg in currentDistance. When that progress reaches ±sweepDistance, sweepSwitch flips and the
 * next leg starts. The static pauseMovement flag freezes all of this.
 */
namespace MiniGames.FingerDodge {
using UnityEngine;
using MiniGames.LongShot;

public class FingerDodgeObjectSweeper : FingerDodgeObstructions
{
	public Transform rotateObject;
	public float startDirection;
	public float sweepDistance;//Degrees
	private bool sweepSwitch;
	public float spinSpeed;
	public bool counterClockwise;
	private int spinDir = 1;

	public float pauseDelay;
	private float pauseTimer;
	private bool startDelay;
	public bool startWithDelay;

	/// <summary>
	/// Signed degrees moved in the current leg; reset to zero at each turn.
	/// </summary>
	private float currentDistance;

	

	public override void MStart()
	{
		base.MStart();

		rotateObject.eulerAngles = new Vector3(rotateObject.eulerAngles.x, rotateObject.eulerAngles.y, startDirection);

		// The timer starts full so that a starting pause lasts pauseDelay.
		pauseTimer = pauseDelay;

		if(startWithDelay && pauseDelay > 0)
		{
			startDelay = true;
		}
	}

	public override void MUpdate ()
	{
		base.MUpdate ();

		if(counterClockwise)
		{
			spinDir = -1;
		}
		else
		{
			spinDir = 1;
		}
		
		if(!pauseMovement)
	    {
           	if(startDelay)
           	{
				if(pauseTimer <= 0)
				{
					startDelay = false;
					// The timer is refilled so the next end-of-sweep pause also lasts pauseDelay.
					pauseTimer = pauseDelay;
				}
				else{
					pauseTimer -= Time.deltaTime;
				}
				
			}
			else
			{
		   		float speed = spinSpeed * speedScaleMultiplier;
		    	float currentSpin = spinDir * speed * Time.deltaTime;
				if(sweepSwitch)
				{
					currentDistance += currentSpin;
				}
				else{
					currentDistance += -currentSpin;
				}


				// Clockwise: the first leg rotates positively until the progress reaches
				// -sweepDistance, then the next leg returns.
				if(spinDir > 0)
				{
					if(sweepSwitch)
					{
			    		if(currentDistance >= sweepDistance)
						{
							sweepSwitch = false;
							currentDistance = 0;

							if(pauseDelay > 0)
							{
								startDelay = true;
							}
						}else{
					  		rotateObject.Rotate(0, 0, -currentSpin);
						}

					}else{
						
						if(currentDistance <= -sweepDistance)
						{
							sweepSwitch = true;
							currentDistance = 0;
						
							if(pauseDelay > 0)
							{
								startDelay = true;
							}
						}
						else
						{
					    	rotateObject.Rotate(0, 0, currentSpin);

						}
					}

				}//------Else Counterclockwise--------
				else
				{
					
					if(sweepSwitch)
					{
			    		if(currentDistance <= -sweepDistance)
						{
							sweepSwitch = false;
							currentDistance = 0;

							if(pauseDelay > 0)
							{
								startDelay = true;
							}
						}else{
					  		rotateObject.Rotate(0, 0, -currentSpin);
						}

					}else{

						if(currentDistance >= sweepDistance)
						{
							sweepSwitch = true;
							currentDistance = 0;
							if(pauseDelay > 0)
							{
								startDelay = true;
							}
						}
						else
						{
					    	rotateObject.Rotate(0, 0, currentSpin);

						}
					}
				}
			}
		}
	}
}
}
