/*
 * Sets render queue values on every active ParticleSystemRenderer under this GameObject. Update
 * calls Apply only when queue differs from its cached copy, and Apply visits each renderer
 * collected in OnEnable. When useSharedMaterial is off, OnDestroy destroys the instanced
 * materials.
 */
using System;
using UnityEngine;

public class SetRenderQueueParticles : MonoBehaviour
{
	public int queue = 1;

	public bool useSharedMaterial = true;

	public int[] queues;

	protected int queueCache;

	private ParticleSystemRenderer[] _particleRenderers;

	public SetRenderQueueParticles()
	{
	}

	private void OnEnable()
	{
		// Renderers are collected on each enable, including this GameObject's own; ones added
		// later are picked up only on the next enable.
		_particleRenderers = GetComponentsInChildren<ParticleSystemRenderer>();
	}

	protected void Apply()
	{
		if (_particleRenderers == null)
		{
			return;
		}
		for (int i = 0; i < _particleRenderers.Length; i++)
		{
			ApplyForRenderer(_particleRenderers[i]);
		}
	}

	private void ApplyForRenderer(ParticleSystemRenderer inParticleRenderer)
	{
		bool hasMaterial = (useSharedMaterial ? inParticleRenderer.sharedMaterial : inParticleRenderer.material);
		if (!hasMaterial)
		{
			return;
		}
		// A non-empty queues array replaces queue entirely: queue 3000 with queues {2000} gives
		// the first material 2000.
		if (queues.Length != 0)
		{
			// Unity's materials and sharedMaterials getters return a copy of the array, hence the
			// assignment back after the loop.
			Material[] materials = ((!useSharedMaterial) ? inParticleRenderer.materials : inParticleRenderer.sharedMaterials);
			for (int i = 0; i < queues.Length && i < materials.Length; i++)
			{
				materials[i].renderQueue = queues[i];
			}
			if (useSharedMaterial)
			{
				inParticleRenderer.sharedMaterials = materials;
			}
			else
			{
				inParticleRenderer.materials = materials;
			}
		}
		else if (useSharedMaterial)
		{
			inParticleRenderer.sharedMaterial.renderQueue = queue;
		}
		else
		{
			inParticleRenderer.material.renderQueue = queue;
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
		if (useSharedMaterial || _particleRenderers == null)
		{
			return;
		}
		for (int i = 0; i < _particleRenderers.Length; i++)
		{
			if (queues.Length != 0)
			{
				// Destroys only the indices Apply wrote, bounded by both queues and the materials
				// array.
				for (int j = 0; j < queues.Length && j < _particleRenderers[i].materials.Length; j++)
				{
					UnityEngine.Object.DestroyImmediate(_particleRenderers[i].materials[j]);
				}
			}
			else
			{
				UnityEngine.Object.DestroyImmediate(_particleRenderers[i].material);
			}
		}
	}
}
