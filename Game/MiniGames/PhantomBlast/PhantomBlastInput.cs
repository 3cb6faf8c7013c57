/*
 * Turns touch, device tilt or arrow keys into one steering value in the static Axis, which any
 * other code can read. Update runs once per frame. When the game manager reports a pause, Update
 * sets Axis to zero. Otherwise it fills Axis from the source chosen by controlType; on standalone
 * builds the arrow-key ramp then replaces that result. A debug override and an on-screen indicator
 * come last. The tilt path either reads the accelerometer raw or smooths it through a low-pass
 * filter kept in _lowPassAcceleration. It then rotates the reading by the direction saved in
 * SetCalibrateDirection and scales each axis to -1..1.
 */
using MiniGames.PhantomBlast;
using UnityEngine;

namespace MiniGames.PhantomBlast {
public class PhantomBlastInput : MonoBehaviour {
    public enum ControlType {
        Touch,
        Tilt,
        Keyboard
    }

    public ControlType controlType;
    public PhantomBlastTouchController touchController;

    public bool useAccelerometerInEditor;
    public bool showInput;
    public GameObject inputContainer;
    public UISprite inputIndicator;
    public float maxAccelerometerTilt = 0.4f;
    public float inputIndicatorRange = 53f;

    // Filtering options
    public bool useFilteredAcceleraton;
    public float lowPassKernelWidthInFrames = 10.0f;

    // Debug options
    public bool tempOverrideInput;
    public Vector2 tempOverrideValue;

    //---------------
    // NON INSPECTOR
    //---------------
    Vector3 _lowPassAcceleration;
    Vector3 _calibratedDirection;

    /// <summary>
    /// Static, so every instance shares it. It is zeroed on pause and in OnDisable, so readers
    /// never act on input left over from an earlier frame.
    /// </summary>
    public static Vector2 Axis { get; protected set; }

	void Start () {
        // Seeds the filter with the current reading, so filtered output does not ramp up from
        // zero.
        _lowPassAcceleration = Input.acceleration;
        _calibratedDirection = Vector3.back;

        if (inputContainer) { inputContainer.SetActive(showInput); }
    }

	void OnEnable() {
		if (touchController) {
			touchController.GetTouchAxis(false);
		}
	}

	void OnDisable() {
		if ( touchController ) {
			touchController.ForceTouchingOff();
		}

		Axis = Vector3.zero;	// remove last input left in Axis as we are now disabled
	}

	void Update() {
        if (PhantomBlastGameManager.instance != null && PhantomBlastGameManager.instance.IsPaused()) {
            Axis = Vector3.zero;
        } else {
            // Keeps the previous frame's Axis before the switch overwrites it. The keyboard ramp
            // builds on this value, so held keys add up over frames.
            Vector2 lastInput = Axis;

            // Keyboard has no case, so for that type Axis keeps its previous value at this point.
            switch (controlType) {
                case ControlType.Touch:
                    Axis = GetInputFromTouchController();
                    break;
                case ControlType.Tilt:
                    Axis = GetInputFromAccelerometer();
                    break;
            }

            // While the left mouse button is up on standalone, this block replaces whatever the
            // switch produced, even with no key pressed. In that case the value just eases back
            // toward zero.
            if (CorePlatformUtils.IsStandalone && !Input.GetMouseButton(0)) {
                // The rate is 4 units per second, so a held key takes 0.25 s to go from 0 to 1. At
                // 60 fps each step is about 0.067.
                float changeAmount = Time.deltaTime * 4.0f;
                bool hasYInput = false;
                bool hasXInput = false;

                if (Input.GetKey(KeyCode.DownArrow)) {
                    lastInput.y = Mathf.Clamp(lastInput.y - changeAmount, -1f, 1f);
                    hasYInput = true;
                }

                // Holding both Down and Up subtracts and then adds the same step, so y stays put.
                if (Input.GetKey(KeyCode.UpArrow)) {
                    lastInput.y = Mathf.Clamp(lastInput.y + changeAmount, -1f, 1f);
                    hasYInput = true;
                }

                if (Input.GetKey(KeyCode.LeftArrow)) {
                    lastInput.x = Mathf.Clamp(lastInput.x - changeAmount, -1f, 1f);
                    hasXInput = true;
                }

                if (Input.GetKey(KeyCode.RightArrow)) {
                    lastInput.x = Mathf.Clamp(lastInput.x + changeAmount, -1f, 1f);
                    hasXInput = true;
                }

                // With no key on an axis, MoveTowards returns it to 0 at the same rate and stops
                // exactly at 0 rather than overshooting.
                if (!hasYInput) {
                    lastInput.y = Mathf.MoveTowards(lastInput.y, 0f, changeAmount);
                }

                if (!hasXInput) {
                    lastInput.x = Mathf.MoveTowards(lastInput.x, 0f, changeAmount);
                }

                Axis = lastInput;
            }
        }

		// Force input output with tempOverrideInput on
		if (tempOverrideInput) { Axis = tempOverrideValue; }

        // UI Indicator
        if (showInput) {
            if (inputIndicator) {
                Vector3 localPos = Vector3.zero;
                // With range 53, an Axis of (0.5, -1) places the indicator at (26.5, -53).
                localPos.x = Mathf.Clamp(Axis.x, -1f, 1f) * inputIndicatorRange;
                localPos.y = Mathf.Clamp(Axis.y, -1f, 1f) * inputIndicatorRange;
                inputIndicator.transform.localPosition = localPos;
            }

            // Set every frame, so changing showInput at runtime takes effect at once.
            if (inputContainer) { inputContainer.SetActive(true); }
        } else {
            if (inputContainer) { inputContainer.SetActive(false); }
        }
    }

    Vector2 GetInputFromTouchController() {
        Vector2 returnAxis = Vector2.zero;

		if ( touchController ) {
			returnAxis = touchController.GetTouchAxis( true );
		}

        return returnAxis;
    }

    Vector2 GetInputFromAccelerometer() {
        Vector3 acceleration = GetCalibratedAcceleration();

        Vector2 returnAxis = Vector2.zero;
        returnAxis.x = acceleration.x;
        returnAxis.y = acceleration.y;

        // Clamps the magnitude to maxAccelerometerTilt and normalizes it. With a limit of 0.4, x =
        // 0.2 gives 0.5 and x = -0.7 gives -1. A reading of 0 yields 0 because its magnitude is 0.
        returnAxis.x = Mathf.Sign(returnAxis.x) * Mathf.Clamp(Mathf.Abs(returnAxis.x), 0f, maxAccelerometerTilt)/maxAccelerometerTilt;
        returnAxis.y = Mathf.Sign(returnAxis.y) * Mathf.Clamp(Mathf.Abs(returnAxis.y), 0f, maxAccelerometerTilt)/maxAccelerometerTilt;

        return returnAxis;
    }

    Vector3 GetCalibratedAcceleration() {
        // Device Rotation
        Quaternion rotateQuaternion = Quaternion.Inverse(Quaternion.FromToRotation(Vector3.back, _calibratedDirection));

        Vector3 returnAcceleration = Vector3.zero;
        if (useFilteredAcceleraton) {
            returnAcceleration = GetFilteredAcceleration();
        } else {
            returnAcceleration = GetRawAcceleration();
        }

        return rotateQuaternion * returnAcceleration;
    }

    Vector3 GetFilteredAcceleration() {
        float framePerSecond = 60.0f;
        float kernelWidthInSeconds = 1 / framePerSecond * lowPassKernelWidthInFrames;

        // Works out to 1 / lowPassKernelWidthInFrames: a width of 10 moves the output 10% of the
        // way to the raw reading per call. The factor assumes a steady 60 fps and ignores
        // Time.deltaTime.
        float lowPassFilterFactor = 1 / framePerSecond / kernelWidthInSeconds;

        // Cleanup Accelerometer noise with a low-pass filter
        _lowPassAcceleration = Vector3.Lerp(_lowPassAcceleration, GetRawAcceleration(), lowPassFilterFactor);

        // The filter advances only when this runs. With filtering off, _lowPassAcceleration stays
        // stale until SetCalibrateDirection calls it.
        return _lowPassAcceleration;
    }

    Vector3 GetRawAcceleration() {
        return Input.acceleration;
    }

    // Set a vector to be the "Down" vector
    public void SetCalibrateDirection() {
        // Uses the filtered reading, which also advances the filter by one step.
        _calibratedDirection = GetFilteredAcceleration();
    }
}
}
