/*
 * Sets render queue values on the materials of the attached Renderer. Update reapplies only when
 * queue differs from its cached copy, so editing queues alone has no effect. When
 * useSharedMaterial is off, the material is a per-renderer instance, and OnDestroy destroys it.
 */
using System;
using UnityEngine;

[AddComponentMenu("Effects/SetRenderQueue")]
[RequireComponent(typeof(Renderer))]
public class SetRenderQueue : MonoBehaviour
{
	public int queue = 1;

	public bool useSharedMaterial = true;

	public int[] queues;

	/// <summary>
	/// Defaults to 0, so the default queue of 1 triggers Apply on the first Update.
	/// </summary>
	protected int queueCache;

	public SetRenderQueue()
	{
	}

	protected void Apply()
	{
		Renderer targetRenderer = GetComponent<Renderer>();
		// A null queues array skips even the single queue assignment.
		if (!targetRenderer || queues == null)
		{
			return;
		}
		bool hasMaterial = ((!useSharedMaterial) ? targetRenderer.material : targetRenderer.sharedMaterial);
		if (!hasMaterial)
		{
			return;
		}
		if (useSharedMaterial)
		{
			targetRenderer.sharedMaterial.renderQueue = queue;
		}
		else
		{
			targetRenderer.material.renderQueue = queue;
		}
		// This runs after queue is written, so queues[0] wins on the first material: queue 3000
		// with queues {2000} leaves it at 2000.
		for (int i = 0; i < queues.Length && i < targetRenderer.sharedMaterials.Length; i++)
		{
			if (useSharedMaterial)
			{
				targetRenderer.sharedMaterials[i].renderQueue = queues[i];
			}
			else
			{
				targetRenderer.materials[i].renderQueue = queues[i];
			}
		}
	}

	protected void Update()
	{
		if (queue != queueCache)
		{
			queueCache = queue;
			Apply();
		}
	}

	private void OnDestroy()
	{
		if (!useSharedMaterial)
		{
			UnityEngine.Object.DestroyImmediate(base.GetComponent<Renderer>().material);
		}
	}
}
