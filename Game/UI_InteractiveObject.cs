/*
 * On each managed update, activates every object in m_objects while the local avatar is within
 * m_distance of this transform (inclusive) and deactivates them beyond it. With no avatar, nothing
 * changes.
 */
using UnityEngine;
using FENSANOR.Core;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_InteractiveObject : ManagedBehaviour
{
    public Transform m_player;
    public float m_distance;
    public GameObject[] m_objects;

    public override void MUpdate()
    {
        base.MUpdate();

        // Check if the local avatar is null
        if (Avatar_Local.instance == null)
        {
            return;
        }

        float dist = Vector3.Distance(Avatar_Local.instance.transform.position, transform.position);
        foreach (GameObject o in m_objects)
            o.SetActive(dist <= m_distance);
    }
}
