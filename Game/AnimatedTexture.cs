/*
 * Cycles the main texture offset and scale of the materials on this object's renderers through a
 * list of frames, like a flipbook. MAwake collects the materials once and starts the countdown.
 * Each MUpdate runs the countdown down; when it expires, the current frame is applied to every
 * collected material, the index advances and wraps, and the countdown restarts.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimatedTexture : ManagedBehaviour
{
    [System.Serializable]
    public class Frames
    {
        public Vector2 tiling = new Vector2(0, 0);
        public Vector2 offset = new Vector2(0, 0);
    }
    /// <summary>
    /// Each entry is one step: its tiling becomes the texture scale and its offset the texture
    /// offset.
    /// </summary>
    public Frames[] frames;
    public float timeBetweenFrames;
    private int _frame;
    private float _timer;
    private List<Material> _materials = new List<Material>();

	public override void MAwake()
	{
		base.MAwake();

        // The first frame is applied only after one full interval, not at wake.
        _timer = timeBetweenFrames;

        List<Renderer> allRenderers = gameObject.transform.GetAllComponentsOfType<Renderer>();
        for (int ii = 0; ii < allRenderers.Count; ii++)
        {
            for (int kk = 0; kk < allRenderers[ii].materials.Length; kk++)
            {
                Material mat = allRenderers[ii].materials[kk];
                // A material shared by several renderers or slots is stored once, so it is set
                // once per step.
                if (!_materials.Contains(mat))
                {
                    _materials.Add(mat);
                }
            }
        }
    }

    public override void MUpdate()
    {
        base.MUpdate();

        // A timeBetweenFrames of zero or less leaves the timer at or below zero, so no frame is
        // ever applied.
        if (_timer > 0)
        {
            _timer -= Time.deltaTime;
            if (_timer <= 0)
            {
                for (int ii = 0; ii < _materials.Count; ii++)
                {
                    _materials[ii].mainTextureOffset = frames[_frame].offset;
                    _materials[ii].mainTextureScale = frames[_frame].tiling;
                }

                _frame++;
                // With 3 frames, after index 2 is applied _frame becomes 3, which is past the last
                // index, so it wraps to 0.
                if (_frame > frames.Length - 1)
                {
                    _frame = 0;
                }

                _timer = timeBetweenFrames;
            }
        }
    }
}
