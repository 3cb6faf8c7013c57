/*
 * Slides the camera along x to follow the weapon: the weapon's local x within its own bounds is
 * mapped to the same fraction of _xBounds, and the camera moves toward that point at _speed units
 * per second.
 */
using UnityEngine;

namespace MiniGames.CarnivalDarts
{
	public class CarnivalDartsCameraFollow : MonoBehaviour
	{
		[SerializeField]
		private CarnivalDartsWeapon _target;

		[SerializeField]
		private float _speed = 10f;

		[SerializeField]
		private Vector2 _xBounds;

		private Vector3 _targetPos;

		private void OnEnable()
		{
			_targetPos = this.transform.position;
		}

		// Update is called once per frame
		void Update()
		{
			if(_target != null)
			{
				// InverseLerp clamps, so the camera x stays inside _xBounds; with weapon bounds
				// (-5, 5), weapon x 0 and camera bounds (-2, 2), the target x is 0.
				_targetPos = new Vector3(Mathf.Lerp(_xBounds.x,_xBounds.y, Mathf.InverseLerp(this._target.XBounds.x,this._target.XBounds.y, _target.transform.localPosition.x)), this.transform.position.y, this.transform.position.z);
			}
            
			transform.position = Vector3.MoveTowards(this.transform.position, _targetPos, _speed * Time.deltaTime);
		}
	}
}
