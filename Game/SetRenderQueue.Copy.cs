/*
 * Sets render queues on this object's Renderer when queue changes: Update compares queue with a
 * cached copy and calls Apply, which writes queue to the main material and queues[i] to each
 * material slot.
 */
using UnityEngine;

[AddComponentMenu("Effects/SetRenderQueue")]
[RequireComponent(typeof(Renderer))]
public class SetRenderQueue : MonoBehaviour
{
	
	protected int queueCache;
	
	public bool useSharedMaterial = true;
	
	public int queue = 1;
	
	public int[] queues;

	// Update is called once per frame
	protected void Update ()
	{
		// queueCache starts at 0, so the default queue of 1 is applied on the first Update;
		// editing queues alone does not trigger Apply.
		if(queue != queueCache){
			queueCache = queue;
			Apply();
		}
	}

	protected void Apply ()
	{
		Renderer aRenderer = GetComponent<Renderer>();
		if (!aRenderer || queues == null) {
			return;
		}

		bool materialIsNonNull = (useSharedMaterial) ? aRenderer.sharedMaterial : aRenderer.material;
		
		if (!materialIsNonNull) {
			return;
		}

		if (useSharedMaterial)
			aRenderer.sharedMaterial.renderQueue = queue;
		else
			aRenderer.material.renderQueue = queue;

		for (int i=0;i<queues.Length && i < aRenderer.sharedMaterials.Length; i++) {
			if (useSharedMaterial)
				aRenderer.sharedMaterials[i].renderQueue = queues[i];
			else
				aRenderer.materials[i].renderQueue = queues[i];
		}
	}
	
	void OnDestroy ()
	{
		// Reading material yields a per-renderer copy, which is destroyed here.
		if (!useSharedMaterial) {
			Object.DestroyImmediate(GetComponent<Renderer>().material);
		}
	}
}
