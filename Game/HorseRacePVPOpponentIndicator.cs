using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Control of the Opponent Indicator
/// If any animation work needs to be done, please do it here
/// </summary>
public class HorseRacePVPOpponentIndicator : MonoBehaviour
{
	[SerializeField]
	private Transform _icn;

	private Transform _player, _opponent;

	public void Show(Transform player, Transform opponent)
	{
		_player = player;
		_opponent = opponent;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	void Update () {
		if(_player != null && _opponent != null)
		{
			float dist = Mathf.Abs(_opponent.position.x - _player.position.x );
			// Scale shrinks linearly with the x distance, and Lerp clamps its factor to 0..1: 0
			// apart gives full size, 10 apart gives half size, and 20 or more apart hides the
			// icon.
			_icn.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, 1 - (dist/20));
		}
	}
}
