/*
 * Spawns fxPrefab as a child of this object, emitting from this object's mesh, and lets StartFX
 * and StopFX toggle that emission.
 */
using UnityEngine;

public class MeshFX : ManagedBehaviour
{
    public ParticleSystem fxPrefab;
    ParticleSystem _spawnedPrefab;
    public bool startOn;

    public override void MStart() {
        base.MStart();

        MeshFilter mf = gameObject.GetComponent<MeshFilter>();
        // Without a mesh, nothing is spawned.
        if (mf == null) {
            return;
        }
        
        _spawnedPrefab = Instantiate(fxPrefab);
        _spawnedPrefab.SetEmissionEnabled(startOn);
        
        _spawnedPrefab.transform.parent = gameObject.transform;
        _spawnedPrefab.transform.localScale = CoreSharedUtils.One;
        _spawnedPrefab.transform.localPosition = CoreSharedUtils.Zero;
        
        // ShapeModule writes through to the spawned system even when set on this local copy.
        ParticleSystem.ShapeModule shape = _spawnedPrefab.shape;
        shape.shapeType = ParticleSystemShapeType.Mesh;
        shape.mesh = mf.mesh;
    }

    public void StartFX() {
        // Needs MStart to have spawned the effect first.
        _spawnedPrefab.SetEmissionEnabled(true);
    }
    
    public void StopFX(){
        _spawnedPrefab.SetEmissionEnabled(false);
    }
}
