using UnityEngine;

[ExecuteInEditMode]
public class NestedPrefabInstance : MonoBehaviour
{
    public GameObject prefab;

    void Start()
    {
        if (Application.isPlaying)
        {
            BakeInstance(this);
        }
    }

    /// <summary>
    /// Replaces the marker with an instance of its prefab, then recurses so prefabs nested inside
    /// it are expanded too.
    /// </summary>
    public static void BakeInstance(NestedPrefabInstance pi)
    {
        if (!pi.prefab || !pi.enabled)
        {
            return;
        }

        // Disabling first makes a second bake of the same marker return early.
        pi.enabled = false;

        GameObject go = null;

        // create the prefab
        go = GameObject.Instantiate(pi.prefab) as GameObject;

        // cache its transform
        var rot = go.transform.localRotation;
        // Rotation and scale are saved because reparenting would otherwise change them; position
        // is reset to sit on the marker.
        var scale = go.transform.localScale;

        // parent it to the parent
        go.transform.parent = pi.transform;

        // reset its position
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = scale;
        go.transform.localRotation = rot;

        // do it again until we have nested prefabs resolved too
        var instances = go.GetComponentsInChildren<NestedPrefabInstance>();

        foreach (var i in instances)
        {
            BakeInstance(i);
        }
    }
}
