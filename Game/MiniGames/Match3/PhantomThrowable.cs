using UnityEngine;

namespace MiniGames.Match3
{
	public class PhantomThrowable : MonoBehaviour 
	{
		public TileModifierType tileModifier;
		BoardTile _targetTile;
		float _speed;
		float _duration;
		float _timer;

		float _distance;
		// When the throwable is within this distance of the target tile, we'll consider it to have arrived.
		public float minLandDistance = 0.1f;

		/// <summary>
		/// Each frame pushes sideways, perpendicular to the line to the target, then places the
		/// object at a distance scaled by remaining time, giving an arc that ends at the target
		/// when the timer runs out.
		/// </summary>
		void Update()
		{
			if(_timer > 0)
			{
				// Tick down the timer
				_timer -= Time.deltaTime;
				
				// Grab the target location
				Vector3 target = _targetTile.transform.position;
				
				// Get the current location
				Vector3 location = transform.position;
							
				// Determine a direction from the current locationthat goes toward the target in an arc
				Vector3 up = Vector3.Cross(target - location, Vector3.forward).normalized;
				location += up * _speed * Time.deltaTime;
				// Normalize for the acutal force applied.
				Vector3 pushDirection = (target - location).normalized;
	
				// Find a distance progress stepping off from the target location
				// This will place us back a distance determined by our timer,
				// This way, updating in Update is assured we'll ultimately reach the target
				// Hopefully prevents any floating point errors.
				float progress = Mathf.Clamp01(_timer / _duration);
				// With a distance of 4 and half the duration left, the object sits 2 units from
				// the target.
				float distance = Mathf.Lerp(0, _distance, progress);
	
				// Update location to be actual our relative position
				transform.position = target - pushDirection * distance;

				// If our timer is done, consider it a major land regardless of position.
				if(_timer <= 0)
				{
					Landed();
				}
			}
		}
		
		/// <summary>
		/// Duration must be above zero: a zero timer never runs Update's body, so the object never
		/// lands.
		/// </summary>
		public void Throw(BoardTile inTargetTile, float inThrowSpeed, float inDuration)
		{
			// Save a reference to the tile
			_targetTile = inTargetTile;
			
			// Set the speed and duration
			_speed = inThrowSpeed;
			_duration = inDuration;

			// Set the timer
			_timer = inDuration;

			// Record the distance between the two
			_distance = Vector3.Distance(_targetTile.transform.position, transform.position);
		}
		
		/// <summary>
		/// Applies the modifier once, clears the tile so it cannot be applied again, then destroys
		/// the throwable.
		/// </summary>
		void Landed()
		{
			if(_targetTile)
			{
				_targetTile.TileModifier = tileModifier;
				_targetTile = null;
			}
			
			Destroy(gameObject);
		}
	}
}
