/*
 * Repeatedly clones groupItemToSpawn as a child of this object, resets its local transform and
 * layer, and destroys each clone after timeTillDestroy seconds. _timer starts at 0, so the first
 * spawn happens on the first update. After that the interval is spawnFrequency, which MStart
 * lengthens once by a random amount when both delay bounds are non-zero.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_SpawnAndDestroyItem : ManagedBehaviour
{
    float _timer = 0f;

    public GameObject groupItemToSpawn;
    private GameObject _spawnedObject;

    [Header("Start Delay")]
    public float delayMin;
    public float delayMax;

    public float spawnFrequency = 5f;
    public float timeTillDestroy = 1f;

    public override void MStart()
    {
        base.MStart();

        // The random value is added once, so every interval has the same length. For example, 5
        // with bounds 1 and 3 gives one fixed interval between 6 and 8 seconds.
        if(delayMin != 0f && delayMax != 0f)
        {
            float ran = UnityEngine.Random.Range(delayMin, delayMax);
            spawnFrequency += ran;
        }
    }

    public override void MUpdate()
    {
        base.MUpdate();

        if(_timer >= 0f)
        {
            _timer -= Time.deltaTime;

            if(_timer <= 0f)
            {
                Spawn();
                _timer = spawnFrequency;
            }
        }
    }

    void Spawn()
    {
        _spawnedObject = SharedUtils.Instance(groupItemToSpawn) as GameObject;
        _spawnedObject.transform.parent = gameObject.transform;
        _spawnedObject.transform.SetLayer(gameObject.gameObject.layer);
        _spawnedObject.transform.localPosition = Vector3.zero;
        _spawnedObject.transform.localRotation = Quaternion.identity;
        _spawnedObject.transform.localScale = Vector3.one;

        // _spawnedObject keeps only the latest clone, and each earlier clone is removed by its own
        // timed Destroy.
        Destroy(_spawnedObject, timeTillDestroy);
    }
}
