/*
 * Plays a prefab animation, loaded by resource path, that carries the local avatar along with it,
 * then hands control back. onClick starts it unless one is running. While the Animation plays,
 * MUpdate pins the avatar to the prefab's "attach" child each frame. EndAction then restores the
 * avatar's parent and movement, destroys the prefab and disables the linked gate if one is set.
 */
using UnityEngine;

[ ManagedBehaviourManager("AJPWWindowManager") ]
public class UI_ButtonLoadInteractive : ManagedBehaviour {

	public InteractiveGate m_interactiveGate;
	public string m_action;
	
	private Object m_loadedObject;
	private GameObject m_instancedObject;
	private Animation m_animComponent;
	private Transform m_follow;
	private Transform m_priorParent;
	private bool m_inAction;

	
	public void onClick()
	{
		// Clicks during a running action are dropped until EndAction clears the flag.
		if (m_inAction)
		{
			return;
		}
		 
		StartAction();
	}
	
	
	private void StartAction()
	{
		m_inAction = true;	
		Avatar_Local.instance.Mover.enabled = false;
		m_loadedObject = Resources.Load(m_action);
		m_instancedObject = SharedUtils.Instance(m_loadedObject) as GameObject;
		m_priorParent = Avatar_Local.instance.transform.parent;
		m_follow = m_instancedObject.transform.FindChildByName("attach");
		m_animComponent = m_instancedObject.GetComponent<Animation>();
		// Rewinds the default clip to its start before playing it.
		m_animComponent[m_animComponent.clip.name].time = 0;
		m_animComponent.Play();
	}
	
	
	public override void MUpdate() {
        base.MUpdate();
		
		if (m_instancedObject != null && m_animComponent != null)
		{
			if (m_animComponent.isPlaying)
			{
				// Reset every frame so the avatar follows the attach point as it moves.
				Avatar_Local.instance.transform.parent = m_follow;
	            Avatar_Local.instance.transform.localPosition = CoreSharedUtils.Zero;
	            Avatar_Local.instance.transform.localRotation = CoreSharedUtils.Identity;
			}
			else
			{
				EndAction();
			}
		}
	}
	
	
	private void EndAction()
	{
		m_inAction=false;
		Avatar_Local.instance.transform.parent = m_priorParent;
		Avatar_Local.instance.Mover.enabled = true;
		// Once the destroy takes effect, MUpdate's null check fails, so EndAction does not repeat.
		Object.Destroy(m_instancedObject);
		
		if (m_interactiveGate == null)
		{
			return;
		}
		
		m_interactiveGate.DisableGate();
	}
}
