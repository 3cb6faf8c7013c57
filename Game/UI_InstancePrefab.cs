/*
 * Spawns one copy of the prefab under parent when this object is enabled, at zero local offset,
 * unit scale and no rotation, and destroys that copy when it is disabled.
 */
using UnityEngine;
using FENSANOR.Core;

public class UI_InstancePrefab : ManagedBehaviour
{
    public GameObject prefab;
    public Transform parent;

    private GameObject _spawnedObject;

    public override void MOnEnable()
    {
        base.MOnEnable();
        // Unity's null check treats a destroyed object as null, so the next enable after a disable
        // spawns a fresh copy. Without a prefab, nothing is spawned.
        if (_spawnedObject == null && prefab != null)
        {
            _spawnedObject = SharedUtils.Instance(prefab) as GameObject;
            _spawnedObject.transform.parent = parent;
            _spawnedObject.transform.localPosition = CoreSharedUtils.Zero;
            _spawnedObject.transform.localScale = CoreSharedUtils.One;
            _spawnedObject.transform.localRotation = CoreSharedUtils.Identity;
            SharedUtils.SetActiveUI(_spawnedObject, true);

            _spawnedObject.transform.SetLayer(parent.gameObject.layer);
        }
    }

    public override void MOnDisable()
    {
        base.MOnDisable();
        Destroy(_spawnedObject);
    }
}
