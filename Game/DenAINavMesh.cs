/*
 * Turns this object into an invisible trigger volume at start. It adds a trigger BoxCollider,
 * makes the box at least one unit tall so flat meshes still have depth, and hides the object's
 * Renderer, which must exist.
 */
using UnityEngine;

public class DenAINavMesh : ManagedBehaviour
{
    public BoxCollider boxCollider { get; private set; }
    public string navMeshName = "Nav1";

    public override void MStart()
    {
        base.MStart();

        boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.isTrigger = true;

        if (boxCollider.size.y < 1.0f)
        {
            Vector3 newSize = boxCollider.size;
            newSize.y = 1.0f;
            boxCollider.size = newSize;
        }

        var goMesh = gameObject.GetComponent<Renderer>();
        goMesh.enabled = false;
    }
}
