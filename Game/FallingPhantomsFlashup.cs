/*
 * Moves the attached UILabel up the screen at riseSpeed and fades it out over displayTime, then
 * deactivates the GameObject. Re-enabling resets the timer, so the object can be reused.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class FallingPhantomsFlashup : MonoBehaviour {
	public float displayTime = 0f;		// the amount of time to display this message
	public float riseSpeed = 0f;	// rate that this moves up the screen

	private float _timer = 0f;
	private UILabel _label = null;

	private void Start()
	{
		_label = GetComponent<UILabel>();
	}

	private void OnEnable()
	{
		_timer = 0f;
	}

	private void Update()
	{
		_timer += Time.deltaTime;

		if(_timer <= displayTime) {
			Vector3 pos = transform.localPosition;
			pos.y += riseSpeed * Time.deltaTime;
			transform.localPosition = pos;

			float halfTime = displayTime * 0.5f;
			float alpha = 1f;
			// The label stays fully opaque for the first half, then fades linearly. For example,
			// with displayTime 2 and timer 1.5, alpha is 0.5.
			if(_timer > halfTime) {
				alpha = 1f - (_timer - halfTime) / halfTime;
			}
			Color color = _label.color;
			color.a = alpha;
			_label.color = color;

		} else {
			this.gameObject.SetActive(false);
		}
	}
}
