/*
 * Applies render queues to every ParticleSystemRenderer found under this object in OnEnable.
 * Update reapplies when queue differs from its cached copy: a non-empty queues array sets each
 * material slot, otherwise queue sets the single material.
 */
using UnityEngine;

// Place RenderQueue Component(s) onto Transforms that have an object (for example a Character) 
// beneath it with a Renderer.

public class SetRenderQueueParticles : MonoBehaviour
{
	
	protected int queueCache;
	
	public bool useSharedMaterial = true;
	
	public int queue = 1;
	
	public int[] queues;

	ParticleSystemRenderer[] _particleRenderers;

	private void OnEnable()
	{	
		// Only renderers present at enable time are covered; GetComponentsInChildren also returns
		// one on this object itself.
		_particleRenderers = GetComponentsInChildren<UnityEngine.ParticleSystemRenderer>();
	}

	// Update is called once per frame
	protected void Update ()
	{

		if(queue != queueCache){
			queueCache = queue;
			Apply();
		}
	}

	protected void Apply ()
	{
		if(_particleRenderers == null)
		{
			return;
		}

		for(int i = 0; i < _particleRenderers.Length; ++i)
		{
			ApplyForRenderer(_particleRenderers[i]);
		}

	}

	private void ApplyForRenderer(ParticleSystemRenderer inParticleRenderer)
	{

		bool materialIsNonNull = (useSharedMaterial) ? inParticleRenderer.sharedMaterial : inParticleRenderer.material;

		if (!materialIsNonNull) {
			return;
		}

		if (queues.Length > 0) {

			// The materials arrays returned by Unity are copies, so the edited array is assigned
			// back to the renderer afterwards.
			Material[] instances = (useSharedMaterial) ? inParticleRenderer.sharedMaterials : inParticleRenderer.materials; 

			for (int i=0;i<queues.Length && i < instances.Length; i++) {

				instances [i].renderQueue = queues [i];
			}

			if (useSharedMaterial)
				inParticleRenderer.sharedMaterials = instances;
			else
				inParticleRenderer.materials = instances;
		}
		else
		{
			if (useSharedMaterial) 
				inParticleRenderer.sharedMaterial.renderQueue = queue;
			else
				inParticleRenderer.material.renderQueue = queue;
		}
	}

	void OnDestroy ()
	{
		// Materials read through material or materials are per-renderer copies, destroyed here for
		// the same slots Apply covered.
		if (!useSharedMaterial && _particleRenderers != null) {
			for(int i = 0; i < _particleRenderers.Length; ++i)
			{
				if (queues.Length > 0) {
					for (int j=0;j< queues.Length && j < _particleRenderers[i].materials.Length; j++) {

						Object.DestroyImmediate(_particleRenderers[i].materials[j]);
					}
				}
				else
				{
					Object.DestroyImmediate(_particleRenderers[i].material);
				}
			}
		}
	}
}
