using System.Collections;
using UnityEngine;

/// <summary>
/// The guide of the new-player tutorial, added to an NPC avatar: it appears with its effect,
/// walks to points, turns to watch the player and speaks its lines (a chat bubble plus the line's
/// voice clip).
/// </summary>
public class Peck : MonoBehaviour
{
	private ActorBase _actor;
	private bool _lookAtPlayer;
	private Vector3? _destination;

	private ActorBase Actor
	{
		get
		{
			if (_actor == null)
			{
				_actor = GetComponent<ActorBase>();
			}
			return _actor;
		}
	}

	public void Appear()
	{
		gameObject.SetActive(true);
		TutorialAudio.PlayPeckAppear();
	}

	public void WalkToPosition(Vector3 inPosition)
	{
		_destination = inPosition;
		if (Actor != null && Actor.Mover != null)
		{
			Actor.Mover.NavigateToPos(inPosition);
		}
		else
		{
			transform.position = inPosition;
		}
	}

	/// <summary>
	/// Moving while it has not yet come within half a unit of the last walk target.
	/// </summary>
	public bool IsMoving()
	{
		if (_destination == null)
		{
			return false;
		}
		Vector3 offset = transform.position - _destination.Value;
		offset.y = 0f;
		if (offset.sqrMagnitude <= 0.25f)
		{
			_destination = null;
			return false;
		}
		return true;
	}

	public void TogglePlayerLookat(bool inLook)
	{
		_lookAtPlayer = inLook;
	}

	public void DoChat(string inTextID, CoreAudioClip inAudioClip)
	{
		string text = LocalizationChartData.GetString(inTextID);
		if (Actor != null && Actor.ActorUI != null)
		{
			Actor.ShowChat(text, ChatType.Safe);
		}
		if (inAudioClip != null)
		{
			TutorialAudio.PlayTutorialAudio(inAudioClip);
		}
	}

	private void Update()
	{
		if (!_lookAtPlayer || Avatar_Local.instance == null || IsMoving())
		{
			return;
		}
		Vector3 toPlayer = Avatar_Local.instance.transform.position - transform.position;
		toPlayer.y = 0f;
		if (toPlayer.sqrMagnitude > 0.0001f)
		{
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(toPlayer), Mathf.Clamp01(Time.deltaTime * 5f));
		}
	}
}
