using System;
using UnityEngine;

[AddComponentMenu("Effects/SetRenderQueue")]
[RequireComponent(typeof(Renderer))]
public class SetRenderQueue : MonoBehaviour
{
	public int queue = 1;

	public bool useSharedMaterial = true;

	public int[] queues;

	protected int queueCache;

	public SetRenderQueue()
	{
	}

	/// <summary>
	/// Writes queue to the main material, then queues[i] to each slot, so queues[0] overrides queue
	/// on slot 0. Does nothing without a renderer, a queues array or a material.
	/// </summary>
	protected void Apply()
	{
		Renderer component = GetComponent<Renderer>();
		if (!component || queues == null)
		{
			return;
		}
		// Outside shared mode, reading material gives this renderer its own copy, so edits stay
		// local.
		bool flag = ((!useSharedMaterial) ? component.material : component.sharedMaterial);
		if (!flag)
		{
			return;
		}
		if (useSharedMaterial)
		{
			component.sharedMaterial.renderQueue = queue;
		}
		else
		{
			component.material.renderQueue = queue;
		}
		for (int i = 0; i < queues.Length && i < component.sharedMaterials.Length; i++)
		{
			if (useSharedMaterial)
			{
				component.sharedMaterials[i].renderQueue = queues[i];
			}
			else
			{
				component.materials[i].renderQueue = queues[i];
			}
		}
	}

	protected void Update()
	{
		// queueCache starts at 0, so the default queue of 1 applies on the first frame.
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
