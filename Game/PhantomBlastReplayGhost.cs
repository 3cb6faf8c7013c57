/*
 * Replays a recorded run as a ghost. CreateAnimation turns the logged positions into a legacy clip
 * named "RunReplay" on this object's Animation. StartReplay, which needs that clip and a
 * SpringJoint on this object, spawns a ghost rigidbody, joins it to the spring, and plays the
 * clip. The animated anchor then drags the ghost along. The clip's event calls OnReplayFinished,
 * which destroys the ghost and deactivates this object; MOnDestroy removes the ghost if this
 * object is destroyed first.
 */
using MiniGames.PhantomBlast;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(Animation))]
public class PhantomBlastReplayGhost : ManagedBehaviour {
    public Animation replayAnim;
    public Rigidbody ghostBodyPrefab;

    Vector3 _lastPos;
    Vector3 _curPos;
    Rigidbody _ghostBody;

    /// <summary>
    /// Builds a legacy clip that replays the logged localPosition, with one key per sample. The
    /// finish event uses the second-to-last sample time, or time zero when fewer than two entries exist.
    /// </summary>
    public void CreateAnimation(List<PhantomBlastRunRecorder.PositionAtTime> positionLog) {
        replayAnim = GetComponent<Animation>();

        AnimationCurve xCurve = new AnimationCurve();
        AnimationCurve yCurve = new AnimationCurve();
        AnimationCurve zCurve = new AnimationCurve();

        for (int i = 0; i < positionLog.Count; i++) {
            xCurve.AddKey(positionLog[i].time, positionLog[i].xPos);
            yCurve.AddKey(positionLog[i].time, positionLog[i].yPos);
            zCurve.AddKey(positionLog[i].time, positionLog[i].zPos);
        }

        AnimationClip replayClip = new AnimationClip();
        replayClip.legacy = true;
        // An empty path targets this object's own Transform. The curves drive localPosition, so
        // the logged values are read relative to the parent.
        replayClip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", xCurve);
        replayClip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", yCurve);
        replayClip.SetCurve(string.Empty, typeof(Transform), "localPosition.z", zCurve);

        AnimationEvent finishedEvent = new AnimationEvent();
        finishedEvent.functionName = "OnReplayFinished";
        // Max over a one-element array simply returns that element.
        finishedEvent.time = Mathf.Max(new float[]{ positionLog.Count >= 2 ? positionLog[positionLog.Count-2].time : 0f });
        replayClip.AddEvent(finishedEvent);

        replayAnim.AddClip(replayClip, "RunReplay");
    }

    public void StartReplay () {
        // Instantiating a Rigidbody prefab returns the clone's Rigidbody, placed at the anchor so
        // the spring starts at rest.
        _ghostBody = Instantiate(ghostBodyPrefab) as Rigidbody;
        _ghostBody.transform.position = transform.position;
        GetComponent<SpringJoint>().connectedBody = _ghostBody;

        replayAnim.Play("RunReplay");
        // The coroutine is hosted on GCR.instance rather than on this component.
        GCR.instance.StartCoroutine(DelayGhostRenderer());
    }

    IEnumerator DelayGhostRenderer () {
        MeshRenderer mRend = _ghostBody.GetComponent<MeshRenderer>();
        mRend.enabled = false;
        yield return new WaitForSeconds(0.2f);

        mRend.enabled = true;
        // After 0.2 s hidden, the ghost is snapped to the anchor and then shown there, rather than
        // wherever the spring had pulled it.
        _ghostBody.transform.position = transform.position;
    }

	public void OnReplayFinished() {
        if (_ghostBody != null) {
            Destroy(_ghostBody.gameObject);
        }

        gameObject.SetActive(false);
    }

    public override void MOnDestroy() {
        base.MOnDestroy();
        if (_ghostBody != null) {
            Destroy(_ghostBody.gameObject);
        }
    }
}
