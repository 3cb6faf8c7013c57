/*
 * Each time it is enabled, it activates one random direct child and deactivates the rest, then
 * does the same for each object in otherObjects. The names already chosen are passed along so
 * linked objects pick different children. Linked objects are flagged so their own next OnEnable
 * skips the pick.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhantomRunRandomChild : MonoBehaviour 
{
    public GameObject[] otherObjects;

    public bool BeenHandled { set { _beenHandled = value; } }
    private bool _beenHandled;

	void OnEnable()
	{
        if (_beenHandled)
        {
            _beenHandled = false;
            return;
        }
        
        List<string> excludeList = new List<string>();
        EnableRandomChild(gameObject, ref excludeList);

	    // Grab others
        for (int i=0; i < otherObjects.Length; i++)
        {
            if (otherObjects[i] != null)
            {
                EnableRandomChild(otherObjects[i], ref excludeList);
                PhantomRunRandomChild script = otherObjects[i].GetComponent<PhantomRunRandomChild>();
                script.BeenHandled = true;
            }
        }
	}


	void EnableRandomChild(GameObject inObj, ref List<string> refExcludeList)
	{
        // Enable Child
        Transform[] children = inObj.GetComponentsInChildren<Transform>(true);
        List<GameObject> list = new List<GameObject>();
        for (int i = 0; i < children.Length; i++)
        {
            if (children[i].transform.parent == inObj.transform)
            {
                // Children whose names were already chosen elsewhere are deactivated and left out
                // of the draw.
                if (refExcludeList.Contains(children[i].gameObject.name))
                    children[i].gameObject.SetActive(false);
                else
                    list.Add(children[i].gameObject);
            }
        }

        // With only one candidate left, the exclude list is cleared, so later objects may reuse
        // names.
        if (list.Count == 1)
            refExcludeList.Clear();

        int index = Random.Range(0, list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            list[i].SetActive(i == index);
        }

        // The chosen name is recorded so the following objects exclude it.
        refExcludeList.Add(list[index].name);
	}

}
