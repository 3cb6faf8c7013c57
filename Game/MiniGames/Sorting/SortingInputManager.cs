/*
 * Responds to the physics interactor's touch and release events for sorting items. On pickup, the
 * item is marked picked up, moved to the foreground layer and given its pickup sound. For the Bad
 * type, its rigidbody constraints are also cleared. On release, the item's layers are restored
 * before it is dropped, which lets a receptacle it overlaps take it.
 */
using UnityEngine;

namespace MiniGames.Sorting
{
    public class SortingInputManager : MonoBehaviour
    {
        public string sortingItemLayerName;
        public string foregroundLayerName;

        private int foregroundLayer;

        // Use this for initialization
        void Start()
        {
            foregroundLayer = LayerMask.NameToLayer(foregroundLayerName);
        }

        public void OnMiniGameObjectTouched(Collider inTouchedCollider, Vector3 inTouchPos, bool inPickedUp)
        {
            // If item picked up, Bring ahead of other items
            if (inPickedUp)
            {
                // The touched collider must belong to a rigidbody; the SortingItem is searched for
                // from that rigidbody upward.
                SortingItem item = inTouchedCollider.attachedRigidbody.GetComponentInParent<SortingItem>();
                if (item)
                {
                    item.OnPickedUp();
                    
                    item.gameObject.SetLayerRecursively(foregroundLayer);
                    
                    //Remove area of rigidbody constraint
                    if (item.sortingType == SortingItemType.Bad)
                    {
                        Rigidbody rigidbody = item.GetComponent<Rigidbody>();
                        if (rigidbody)
                        {
                            rigidbody.constraints = RigidbodyConstraints.None;
                        }
                    }

                    SortingAudio.PlayItemPickedUp(item.sortingType);
                }
            }
        }

        public void OnMiniGameObjectReleased(GameObject inReleasedObject)
        {
            SortingItem item = inReleasedObject.GetComponentInParent<SortingItem>();
            
            if (item)
            {
                // Layers are restored before OnDropped, so the item is back on its normal layers
                // when it is handed to a receptacle.
                item.ResetLayers();
                item.OnDropped();
            }
        }
    }
}
