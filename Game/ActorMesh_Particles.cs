/*
 * Layers render queues so the actor draws in a fixed order from a single base queue. Material 0 of
 * every renderer, where AddDepthClearPass puts its pass, gets the base queue. The other materials
 * get increasing offsets: accessories first, then body, eyes and eyelash, with particles after all
 * of them. Two helpers stop and clear, or restart, every particle system under the actor.
 */
using UnityEngine;

public sealed partial class ActorMesh {

	/// <summary>
	/// With a base of 3000, material 0 everywhere gets 3000, the other accessory materials 3001,
	/// the body 3002, the eyes 3003, the eyelash 3004 and all particles 3005.
	/// </summary>
	public void SetRenderQueue(int queue) {
		// Set the RenderQueue on the actors
		var cAccessoryRenderers = this.GetAccessoryRenderers();
		for (int i = 0; i < cAccessoryRenderers.Count; i++) {
			SetRenderQueueOnRenderer(cAccessoryRenderers[i], queue + 1, queue);
		}

		if (this._meshSkinnedObject) {
			SetRenderQueueOnRenderer(this._meshSkinnedObject.GetComponent<Renderer>(), queue + 2, queue);
		}

		if (this._meshSkinnedEyeObject) {
			SetRenderQueueOnRenderer(this._meshSkinnedEyeObject.GetComponent<Renderer>(), queue + 3, queue);
		}

		if (this._meshSkinnedEyeLashObject) {
			SetRenderQueueOnRenderer(this._meshSkinnedEyeLashObject.GetComponent<Renderer>(), queue + 4, queue);
		}

		SetRenderQueueForParticles(this.gameObject, queue + 5);
	}

	public void StopParticleSystems() {
		var cChildren = this.gameObject.GetComponentsInChildren<ParticleSystem>();
		for (var i = 0; i < cChildren.Length; i++) {
			cChildren[i].Stop();
			cChildren[i].Clear();
		}
	}

	public void StartParticleSystems() {
		var cChildren = this.gameObject.GetComponentsInChildren<ParticleSystem>();
		for (var i = 0; i < cChildren.Length; i++) {
			cChildren[i].gameObject.SetActive(false); // WARNING: Resets state!
			cChildren[i].gameObject.SetActive(true); // WARNING: Resets state!
			cChildren[i].Play();
		}
	}

	#region render queue

	private void SetRenderQueueOnRenderer(Renderer inRenderer, int inQueue, int inDepthQueue) {
		if (inRenderer == null) {
			return;
		}

		for (int i = 0; i < inRenderer.materials.Length; i++) {
			inRenderer.materials[i].renderQueue = (i == 0) ? inDepthQueue : inQueue;
		}
	}

	private void SetRenderQueueForParticles(GameObject inParticleObject, int inQueue) {
		ParticleSystemRenderer[] rendererList = inParticleObject.GetComponentsInChildren<ParticleSystemRenderer>();
		for (int i = 0; i < rendererList.Length; i++) {
			rendererList[i].material.renderQueue = inQueue;
		}
	}
	#endregion
}
