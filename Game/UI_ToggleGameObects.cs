/*
 * At start, MStart activates one list of objects and deactivates another. ToggleGameObjects then
 * flips each listed object's own active flag, so two groups that began opposite swap on each call.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_ToggleGameObects : ManagedBehaviour
{
    public GameObject[] m_startOnObjects;
    public GameObject[] m_startOffObjects;

	// Use this for initialization
	public override void MStart () 
	{
        base.MStart();

	    if(m_startOnObjects != null)
        {
            // Entries must not be null, since every element is dereferenced.
            for(int i = 0; i<= m_startOnObjects.Length -1; i++)
            {
                m_startOnObjects[i].SetActive(true);
            }
        }

        if(m_startOffObjects != null)
        {
            for(int i = 0; i <= m_startOffObjects.Length -1; i++)
            {
                m_startOffObjects[i].SetActive(false);
            }
        }
	}

    public void ToggleGameObjects()
    {
        if(m_startOnObjects != null)
        {
            for(int i = 0; i<= m_startOnObjects.Length -1; i++)
            {
                // Flips by activeSelf, each object on its own, so an object changed elsewhere
                // stays out of step with the rest of its group.
                if (m_startOnObjects[i].activeSelf)
                {
                    m_startOnObjects[i]. SetActive (false);
                }
                else
                {
                    m_startOnObjects[i].SetActive(true);
                }
            }
        }

        if(m_startOffObjects != null)
        {
            for(int i = 0; i <= m_startOffObjects.Length -1; i++)
            {
                if (m_startOffObjects[i].activeSelf)
                {
                    m_startOffObjects[i]. SetActive (false);
                }
                else
                {
                    m_startOffObjects[i].SetActive(true);
                }
            }
        }
    }
}
