/*
 * Presents a prize wheel whose stopping slot is fixed in advance. Setup clones dividers and chest
 * icons around the wheel from a prize definition, stores each slot's center angle, takes the angle
 * of the slot holding the chest at inPrizeInfo.chestIndex and draws a random base target near
 * three full turns. FixedUpdate waits for input: without the tactile flag a click starts the spin
 * through SetSpinning, and with it the wheel follows the pointer and a fast enough release starts
 * the spin. A spin eases toward rotateTo over lerpTime seconds and ends in Win, which sends the
 * completion message after one second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class InteractivePrizeWheel : MonoBehaviour
{
	const float degrees = 360;

	public Rigidbody wheel;
	public HingeJoint klinker;

	private float massWheel = 100;
	private float massKlicker = 10;
	/// <summary>
	/// Degrees: the wheel's starting tilt and the margin kept from slot edges when Setup picks the
	/// random target.
	/// </summary>
	private float klinkerEpsilon = 7;
	private Vector3 _klinkerAxis = new Vector3 (0, 0, 1);

	public GameObject prefabPrizeFX;
	public GameObject prefabPrizeTrailFX;
	public GameObject prefabDivider;
	public GameObject prefabIcon;
	GameObject _spawnedPrizeFX;
	bool _spinning;

	/// <summary>
	/// Spin direction; it decides whether the spin ends at newAngle &gt;= rotateTo or at newAngle
	/// &lt;= rotateTo.
	/// </summary>
	bool cwRotation;
	/// <summary>
	/// Slot count; Setup overwrites this default with the number of chests.
	/// </summary>
	float numberOfPegs = 13;
	float dividerDegrees;
	float initWheelZRot;
	Dictionary<Prize, float> prizes = new Dictionary<Prize, float>();
	public List<Transform> _locators = new List<Transform>();
	private class Prize
	{
		public string name;
		public PrizeChestDef chest;
	}

	float initialAngleOfMouse;
	float angle;
	float prevAngle;
	float rotateTo = 360;
	float lerpTime = 4;
	float currentLerpTime = 0;
	PrizeChestDef chestToWin;
	float rotationOfPrize;

    /// <summary>
    /// Loads path/Model from the object cache and clones it under parent on the UI layer at a fixed
    /// offset and tilt, scaled by 100 times uniformScale, then instantiates path/Attachment at
    /// parent's origin. Each yield waits for its coroutine, so the callbacks have filled the locals
    /// before they are read; a missing model skips the attachment.
    /// </summary>
    private IEnumerator DownloadPrizeWheelObject(string path, GameObject parent, float uniformScale = 1f)
    {
        GameObject tex = null;
        yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<GameObject>(path + "/Model", gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, (GameObject loadedObject) =>
        {
            tex = loadedObject;
        }, AssetQualityLevel.None));

        if (tex == null) { yield break; }

        var clone = SharedUtils.Instance(tex) as GameObject;
        clone.transform.parent = parent.transform;
        clone.layer = LayerMask.NameToLayer("UI");
        clone.transform.localPosition = new Vector3(0f, 0f, 100f);
        clone.transform.localScale = new Vector3(100f * uniformScale, 100f * uniformScale, 100f * uniformScale);
        clone.transform.localRotation = Quaternion.identity;
        clone.transform.Rotate(new Vector3(-20, -160, 0f));

        GameObject asset = null;
        yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<GameObject>(path + "/Attachment", (loadedAsset) =>
        {
            asset = loadedAsset;
        }, BundleLoadType.InstantiateAsset, BundleQueue.UI, AssetQualityLevel.Low, false, false));
        if (asset != null)
        {
            if (asset == null) { yield break; }
            asset.transform.parent = parent.transform;
            asset.transform.localPosition = CoreSharedUtils.Zero;
            asset.transform.localRotation = CoreSharedUtils.Identity;
            asset.layer = LayerMask.NameToLayer("UI");
        }
    }

    public void Setup(PrizeInfo inPrizeInfo, object inPassbackData)
    {
		// Chooses FixedUpdate's input mode: true means the wheel is dragged and flung, false means
		// any click spins it.
		_tactile = GlobalChartData.GetBoolWithDefID ("21059");

		if (!BaseDef.isValidDefID(inPrizeInfo.prizeDefId)) return;

		CoreSharedUtils.SetActive (klinker.gameObject, false);
		PrizeDef prizeDef = ChartDataObject<PrizeDef, PrizeChartData>.GetDefWithDefID(inPrizeInfo.prizeDefId);
		numberOfPegs = prizeDef.prizeChestRefArray.Count;
		// With fewer than two chests nothing is built, and the completion message is sent after a
		// zero-second wait.
		if (numberOfPegs < 2) {
			GCR.instance.StartCoroutine (HandleSpinComplete (0f));
			return;
		}
		// Example: 8 chests give 45° slots, an offset of 22.5, and slot i centered at 45i + 22.5.
		dividerDegrees = degrees / numberOfPegs;

		float accumulateAngle = 0;
		float offset = dividerDegrees / 2;

        float numberOfPegsFactor = (numberOfPegs / 4);
		for (int i = 0; i < numberOfPegs; i++)
		{
			var divider = SharedUtils.Instance(prefabDivider) as GameObject;
			divider.transform.parent = wheel.transform;
			divider.transform.localPosition = new Vector3(0f, 0f, 0.065f);
			divider.transform.localScale = CoreSharedUtils.One;
			divider.transform.localRotation = Quaternion.identity;
			divider.transform.Rotate(new Vector3(0f, 0f, accumulateAngle));
            Prize prize = new Prize();
            prize.name = "prize" + i;
            prizes.Add(prize, accumulateAngle + offset);
			accumulateAngle += dividerDegrees;

            PrizeChestDef chestDef = ChartDataObject<PrizeChestDef, PrizeChestChartData>.GetDefWithDefID(prizeDef.prizeChestRefArray[i]);
			if (chestDef != null)
			{
				prize.chest = chestDef;
			}
		}

        accumulateAngle = 0;
		for (int i = 0; i < numberOfPegs; i++)
		{
			var icon = SharedUtils.Instance(prefabIcon) as GameObject;
			icon.transform.parent = wheel.transform;
			icon.transform.localPosition = CoreSharedUtils.Zero;
			icon.transform.localScale = CoreSharedUtils.One;
			PrizeChestDef chestDef = ChartDataObject<PrizeChestDef, PrizeChestChartData>.GetDefWithDefID(prizeDef.prizeChestRefArray[i]);
			if (chestDef != null)
			{
				// uniformScale is π/(n/2) = 2π/n; 8 slots give about 0.785, so the model scales to
				// about 78.5.
				GCR.instance.StartCoroutine(DownloadPrizeWheelObject(chestDef.bundleID, icon.transform.FindChildByName("ImagePosition").gameObject, Mathf.PI / (numberOfPegs / 2)));
			}
			
            GameObject GUIDeco = null;
            if (numberOfPegs > 6)
            {
                GUIDeco = icon.transform.FindChildByName("ImagePosition").gameObject;
                // Pulls the image inward: 8 slots give -1 + 3/8 = -0.625, and from 12 slots on the
                // value stays at -0.75.
                GUIDeco.transform.localPosition = new Vector3(Mathf.Max((-1 + (3 / numberOfPegs)), -0.75f), 0, 0);
            }

			GameObject GUIIcon = icon.transform.FindChildByName("Icon").gameObject;
			GUIIcon.name += i;
            if (numberOfPegs > 6)
            {
                GUIIcon.transform.localScale = new Vector3(GUIIcon.transform.localScale.x / (numberOfPegsFactor), GUIIcon.transform.localScale.y / (numberOfPegsFactor), GUIIcon.transform.localScale.z / (numberOfPegsFactor));
            }
            GameObject locator = icon.transform.FindChildByName("locator").gameObject;
			locator.name += i;

			icon.transform.localRotation = Quaternion.identity;
			icon.transform.Rotate(new Vector3(0f, 0f, accumulateAngle + offset));
			accumulateAngle += dividerDegrees;
		}

		CoreSharedUtils.SetActive(prefabIcon, false);
		CoreSharedUtils.SetActive(prefabDivider, false);

		_locators = gameObject.transform.FindChildrenByName (new string[]{ "locator" });

		Rigidbody klickerRigidbody = klinker.GetComponent<Rigidbody> ();
		wheel.useGravity = false;
		klickerRigidbody.useGravity = false;
		wheel.mass = massWheel;
		klickerRigidbody.mass = massKlicker;
		klinker.axis = _klinkerAxis;
		klinker.useSpring = true;
		JointSpring spring = klinker.spring;
		spring.spring = 10f;
		spring.damper = 0.3f;
		klinker.spring = spring;
		wheel.transform.localEulerAngles = new Vector3 (0, 0, klinkerEpsilon);
		initWheelZRot = wheel.transform.localRotation.z;

		chestToWin = ChartDataObject<PrizeChestDef, PrizeChestChartData>.GetDefWithDefID(prizeDef.prizeChestRefArray[inPrizeInfo.chestIndex]);


		// Keeps the angle of the last slot whose chest matches; with no match it keeps its
		// previous value, 0 on a fresh wheel.
		foreach (KeyValuePair<Prize, float> entry in prizes)
		{
			if (entry.Key.chest == chestToWin)
			{
				rotationOfPrize = entry.Value;
			}
		}
		rotateTo *= 3;
		System.Random rnd = new System.Random ();
		// With 8 slots: rotateTo is 1080, the bounds are (int)1064.5 = 1064 and (int)1095.5 =
		// 1095, and Next excludes the upper bound, giving 1064 to 1094.
		int rndNum = rnd.Next((int)(rotateTo - offset + klinkerEpsilon), (int)(rotateTo + offset - klinkerEpsilon));
		rotateTo = rndNum;
		CoreSharedUtils.SetActive (klinker.gameObject, true);
	}
		
	bool _tactile;

	void FixedUpdate () 
	{
		Rigidbody r = wheel.GetComponent<Rigidbody> ();

		if (!_spinning) 
		{
			initWheelZRot = wheel.transform.localEulerAngles.z;
		} 
		else 
		{
			float fraction = currentLerpTime / lerpTime;
			// Ease-out: halfway through a 4 s spin gives sin(π/4) ≈ 0.71; the fraction is taken
			// before time advances, so the first spin tick uses 0.
			fraction = Mathf.Sin(fraction * Mathf.PI * 0.5f);
			currentLerpTime += Time.deltaTime;
			if (currentLerpTime > lerpTime) 
			{
				currentLerpTime = lerpTime;
			}

			float newAngle = Mathf.Lerp(initWheelZRot, rotateTo, fraction);
			r.MoveRotation(Quaternion.Euler(0f, 180f, newAngle));

			bool hasFinished = false;
			if (cwRotation) 
			{
				if (newAngle >= rotateTo) 
				{
					hasFinished = true;
				}
			} 
			else 
			{
				if (newAngle <= rotateTo) 
				{
					hasFinished = true;
				}
			}

			if (hasFinished) 
			{
				Win ();
				r.freezeRotation = true;
                enabled = false;

			}
			return;
		}

		if(Input.GetMouseButtonDown(0)) 
		{
			if(!_tactile) {
				SetSpinning(true);
				return;
			}
			Vector3 screenpos = UI_HUD.hudCamera.WorldToScreenPoint(wheel.transform.position);
			Vector3 delta = Input.mousePosition - screenpos;
			angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
			initialAngleOfMouse = angle;
			// Both start angles are recorded so the drag below turns the wheel relative to where
			// it and the pointer began.
			initialWheelRotation = wheel.transform.localEulerAngles.z;

			prevAngle = angle;

			r.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
		} 
		else if(Input.GetMouseButton(0) ) 
		{
			if(!_tactile) return; 
			r.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;

			// down lets the release branch run on a frame where GetMouseButtonUp isn't reported,
			// as long as the button is no longer held.
			down = true;
			Vector3 screenpos = UI_HUD.hudCamera.WorldToScreenPoint(wheel.transform.position);
			Vector3 delta = Input.mousePosition - screenpos;

			if(prevAngle != angle) 
			{
				prevAngle = angle;
			}
			angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
			wheel.transform.localRotation =  Quaternion.AngleAxis(angle - initialAngleOfMouse - initialWheelRotation, new Vector3(0, 0, -1));
		}

		if(Input.GetMouseButtonUp (0) || (!Input.GetMouseButton (0) && down)) 
		{
			if(!_tactile) return; 
			Vector3 screenpos = UI_HUD.hudCamera.WorldToScreenPoint(wheel.transform.position);
			Vector3 delta = Input.mousePosition - screenpos;

			prevAngle = angle;
			angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
			// Near the ±180 seam, e.g. prevAngle -170 and angle 175, the values are swapped, so
			// the direction test below reads the move as a falling angle.
			if (angle > 140 && prevAngle < -140) 
			{
				float temp = angle;
				angle = prevAngle;
				prevAngle = temp;
			}
            // Speed in degrees per second from the change in angle magnitudes, e.g. 10° over a
            // 0.02 s step gives 500.
            float motion = Mathf.Abs((Mathf.Abs(angle) -  Mathf.Abs(prevAngle)) / Time.deltaTime);
            if (motion > 200) 
			{
                UI_Window_SpinWheel window = AJPWWindowManager.GetWindow("UI_Window_SpinWheel") as UI_Window_SpinWheel;
                if (window)
                {
                    window.spinButton.isEnabled = false;
                }
                initWheelZRot = wheel.transform.localEulerAngles.z;
                if (prevAngle > angle) 
				{
					cwRotation = true;
					if (motion > 800) 
					{
						rotateTo += 720;
					} 
					else if (motion > 400) 
					{
						rotateTo += degrees;
					}
					// Example: rotateTo 1080, motion 500, slot center 22.5: 1080 + 360 - 22.5 - 90
					// = 1327.5.
					rotateTo = rotateTo - rotationOfPrize - 90;
				} 
				else 
				{
					cwRotation = false;
					if (motion > 800) 
					{
						rotateTo -= degrees;
					} 
					else if (motion > 400) 
					{
						rotateTo -= 720;
					} 
					else 
					{
						rotateTo -= 1080;
					}

					// Example: rotateTo 1080, motion 300, slot 22.5: 1080 - 1080 = 0, then -0 -
					// 22.5 - 90 = -112.5.
					rotateTo = -rotateTo - rotationOfPrize - 90;
				}
                _spinning = true;

			} 

			else 
			{
                r.constraints = RigidbodyConstraints.FreezeAll;
				down = false;
			}

		}
	}

	IEnumerator HandleSpinComplete(float duration = 1)
	{
		yield return new WaitForSeconds(duration);
		// The wheel has shown the chest the server drew: the journey's "jp" (prize picked) pays it.
		MinigameXtHandler.SendMessage(MiniGames.MiniGameBase.baseInstance.miniGameID, new string[] { "jp" });
	}

	private void Win() 
	{
		GCR.instance.StartCoroutine (HandleSpinComplete (1));
	}

	float initialWheelRotation;
	bool down;
	/// <summary>
	/// Click path: the base target is made negative after removing the slot angle and 90°, e.g.
	/// 1080 with slot 22.5 becomes -1192.5; cwRotation is false, so the spin ends once the angle
	/// drops to that value, and rotateTo is rewritten even when b is false.
	/// </summary>
	public void SetSpinning(bool b) 
	{
        UI_Window_SpinWheel window = AJPWWindowManager.GetWindow("UI_Window_SpinWheel") as UI_Window_SpinWheel;
        if (window)
        {
            window.spinButton.isEnabled = false;
        }
        cwRotation = false;
		rotateTo = -rotateTo - rotationOfPrize - 90;
		_spinning = b;
	}
}
