/*
 * Replaces a placeholder object with a copy of its prefab when play starts. Start calls
 * BakeInstance, which disables the placeholder and spawns the prefab from the game manager's pool,
 * or instantiates it directly if there is no game manager. It then parents the copy at the
 * placeholder's origin and recurses into any placeholders nested inside the copy.
 */
using UnityEngine;

namespace MiniGames
{
    namespace PhantomRunner
    {
        [ExecuteInEditMode]
        public class PhantomRunPrefabInstance : MonoBehaviour
        {
            public GameObject prefab;

            //--------------------------------------------------------------------------------
            void Start()
            {
                // ExecuteInEditMode makes Start run in the editor as well, so baking is limited to
                // play mode and edit mode never gets spawned copies.
                if (Application.isPlaying)
                {
                    BakeInstance(this);
                }
            }

            //--------------------------------------------------------------------------------
            public static void BakeInstance(PhantomRunPrefabInstance pi)
            {
                if (!pi.prefab || !pi.enabled)
                    return;

                // Disabling comes first and, together with the enabled check above, keeps each
                // placeholder from being baked twice, including by the recursive calls below.
                pi.enabled = false;

                PhantomRunGameManager game = PhantomRunGameManager.instance;
                GameObject instance = null;
                if (game != null)
                {
                    instance = game.poolManager.Spawn(pi.prefab, pi.prefab.transform.position, Quaternion.identity);
                }
                else
                {// editor test?
                    instance = GameObject.Instantiate<GameObject>(pi.prefab);
                }

                // Setting parent keeps world values, so the copy's local rotation and scale are
                // read first and written back afterwards; the copy then keeps its own local values
                // under the new parent.
                Quaternion localRot = instance.transform.localRotation;
                Vector3 localScale = instance.transform.localScale;
                instance.transform.parent = pi.transform;
                instance.transform.localPosition = Vector3.zero;
                instance.transform.localScale = localScale;
                instance.transform.localRotation = localRot;

                PhantomRunPrefabInstance[] instances = instance.GetComponentsInChildren<PhantomRunPrefabInstance>();
                foreach (PhantomRunPrefabInstance child in instances)
                {
                    BakeInstance(child);
                }
            }
        }
    }
}
