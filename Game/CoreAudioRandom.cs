/*
 * Picks a random clip path for the sibling CoreAudioSource each time it plays, avoiding recently
 * chosen indices. Initialize runs on enable and after copying from a prefab. It starts loading
 * each non-null clip, resets the queue of recent picks and registers ChooseRandomClip as the
 * source's play listener. That queue is the state shared between the two.
 */
using UnityEngine;
using System.Collections.Generic;

[ManagedBehaviourManager("CoreAudioManager")]
[RequireComponent(typeof(CoreAudioSource))]
[AddComponentMenu("Audio/CoreAudioRandom")]
public class CoreAudioRandom : ManagedBehaviour
{
    public int avoidLast = 1;
    /// <summary>
    /// avoidLast capped at sound count minus one, so at least one index stays pickable; avoidLast 3
    /// with 2 sounds gives 1.
    /// </summary>
    private int _clampedAvoidLast;

    private Queue<int> _clipsToAvoid;
    private CoreAudioSource _audioSource;

    [SerializeField] public List<CoreAudioClip> _sounds = new List<CoreAudioClip>();
	public override void MOnEnable()
	{
		base.MOnEnable();

        Initialize();
	}

    public void CopyFromPrefab(CoreAudioRandom inPrefab)
    {
        if (inPrefab == null)
        {
            CoreAudioManager.LogWithManager(base.name + " was passed a null prefab from which to copy data.");
            return;
        }

        ClearSoundsToChooseFrom();

        // A null prefab list keeps the current list; otherwise the list object is shared with the
        // prefab.
        if (inPrefab._sounds != null)
            _sounds = inPrefab._sounds;

        avoidLast = inPrefab.avoidLast;
        
        Initialize();
    }

    public void ClearSoundsToChooseFrom()
    {

    }

    private void ChooseRandomClip(CoreAudioSource inAudioSource)
    {
        if (inAudioSource == null)
            return;

        if (_sounds == null)
            return;

        if (_sounds.Count == 0)
            return;

        int index = Random.Range(0, _sounds.Count);

        // Redraws until the index is not recent; the queue holds at most Count minus one distinct
        // indices, so a free index exists.
        while (_clipsToAvoid.Contains(index))
            index = Random.Range(0, _sounds.Count);

        inAudioSource.bundledAssetsAudioClipPath = _sounds[index].bundledAssetsAudioClipPath;
        // Example with 4 sounds and avoidLast 2: after picks 0 then 3 the queue is [0,3]; the next
        // pick excludes both, then 0 is dequeued.
        if (_clampedAvoidLast > 0)
        {
            if (_clipsToAvoid.Count >= _clampedAvoidLast)
                _clipsToAvoid.Dequeue();

            _clipsToAvoid.Enqueue(index);
        }
    }

    private void Initialize()
    {
        _audioSource = GetComponent<CoreAudioSource>();

        if (_audioSource == null || _sounds == null || _sounds.Count <= 0)
            return;

        // Cleared here and set by ChooseRandomClip on each play.
        _audioSource.bundledAssetsAudioClipPath = string.Empty;

        for (int iEvent = 0; iEvent < _sounds.Count; ++iEvent)
        {
            CoreAudioClip clip = _sounds[iEvent];
            if (clip == null)
                continue;

            clip.LoadData(gameObject);
        }

        // Set on each call, so it follows the current avoidLast and sound list. Recent picks are
        // cleared, as their indices may not match the current list.
        _clampedAvoidLast = Mathf.Min(avoidLast, _sounds.Count - 1);

        if (_clipsToAvoid == null)
        {
            _clipsToAvoid = new Queue<int>(_clampedAvoidLast);
        }
        else
        {
            _clipsToAvoid.Clear();
        }

        _audioSource.AddOnPlayListener(ChooseRandomClip);
    }
}
