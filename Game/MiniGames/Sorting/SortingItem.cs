/*
 * Keeps a sorting item within the depth band of its lane, or within the band for held items while
 * it is picked up. It tracks the receptacle triggers it enters while held, and on drop it passes
 * itself to the first one still in the list. OnEnable resets its state for reuse from a pool.
 * Start captures the original layers and constraints that those resets restore.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.Sorting
{
    public class SortingItem : MonoBehaviour
    {
        public SortingItemType sortingType;
        public bool pickedUp;

        public float startingDepth;
        public float startingDepthWidth = 1f;
        public float pickedUpDepth = -4f;
        public float pickedUpDepthWidth = 2f;

        public GameObject playerInteractObj;

        /// <summary>
        /// -1 means the layer has not been captured yet, and ResetLayers skips a layer that is
        /// still -1.
        /// </summary>
        private int _originalMainLayer = -1;
        private int _originalInteractLayer = -1;
        
        private Rigidbody _rb;
        private RigidbodyConstraints _originalConstraints;

        private float _lifetime;
        
        private List<SortingReceptacle> _inSortingReceptacles;

        /// <summary>
        /// On the first enable, OnEnable runs before Start, so _rb is still null and the layers are
        /// still -1; that reset only creates the receptacle list.
        /// </summary>
        private void OnEnable()
        {
            ResetItem();
        }

        void Start()
        {
            _rb = GetComponent<Rigidbody>();
            if (_rb)
            {
                _originalConstraints = _rb.constraints;
            }
            _originalMainLayer = gameObject.layer;
            if (playerInteractObj)
            {
                _originalInteractLayer = playerInteractObj.layer;
            }

            _lifetime = 0;
        }

        /// <summary>
        /// The lane band is startingDepth ± half of startingDepthWidth: 0 with a width of 1 allows
        /// z from −0.5 to 0.5. While held, the defaults allow −5 to −3.
        /// </summary>
        private void FixedUpdate()
        {
            if (_rb != null)
            {
                // Clamp item into depth of conveyor lane
                float minDepth = startingDepth - (startingDepthWidth * 0.5f);
                float maxDepth = startingDepth + (startingDepthWidth * 0.5f);

                if (pickedUp)
                {
                    minDepth = (pickedUpDepth - (pickedUpDepthWidth * 0.5f));
                    maxDepth = (pickedUpDepth + (pickedUpDepthWidth * 0.5f));
                }
                
                // MovePosition is called only when the item is out of the band, so items inside it
                // move freely.
                if (_rb.position.z < minDepth ||
                    _rb.position.z > maxDepth)
                {
                    Vector3 position = _rb.position;
                    position.z = Mathf.Clamp(position.z, minDepth, maxDepth);
                    _rb.MovePosition(position);
                }
            }
        }

        void Update()
        {
            _lifetime += Time.deltaTime;
        }

        /// <summary>
        /// Only triggers entered while held are recorded, so an item that lands in a receptacle
        /// without being held is not counted.
        /// </summary>
        void OnTriggerEnter(Collider trigger)
        {
            if (pickedUp)
            {
                SortingReceptacle receptacle = trigger.gameObject.GetComponent<SortingReceptacle>();
                if (receptacle && !_inSortingReceptacles.Contains(receptacle))
                {
                    _inSortingReceptacles.Add(receptacle);
                }
            }
        }
        
        public void OnTriggerExit(Collider trigger)
        {
            if (pickedUp)
            {
                SortingReceptacle receptacle = trigger.gameObject.GetComponent<SortingReceptacle>();
                if (receptacle && _inSortingReceptacles.Contains(receptacle))
                {
                    // Leaving a receptacle after release is not recorded, but ResetItem clears the
                    // list when the item is reused.
                    _inSortingReceptacles.Remove(receptacle);
                }
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            // Collision sounds stay quiet for the first second. _lifetime is zeroed only in Start,
            // so on a reused pooled item that quiet second does not start again.
            if (_lifetime > 1)
            {
                SortingAudio.PlayItemCollide(sortingType);
            }
        }

        void ResetItem()
        {
            pickedUp = false;

            if (_inSortingReceptacles == null)
            {
                _inSortingReceptacles = new List<SortingReceptacle>();
            }
            else
            {
                _inSortingReceptacles.Clear();
            }
            ResetLayers();

            if (_rb)
            {
                _rb.velocity = Vector3.zero;
                _rb.angularVelocity = Vector3.zero;
                _rb.constraints = _originalConstraints;
            }
        }

        public void ResetLayers()
        {
            if (_originalMainLayer >= 0)
            {
                gameObject.SetLayerRecursively(_originalMainLayer);
            }
            if (playerInteractObj && _originalInteractLayer >= 0)
            {
                playerInteractObj.SetLayerRecursively(_originalInteractLayer);
            }
        }

        public void OnPickedUp()
        {
            pickedUp = true;
        }

        /// <summary>
        /// The list keeps the order of entry, so the earliest receptacle the item still overlaps
        /// receives it.
        /// </summary>
        public void OnDropped()
        {
            if (_inSortingReceptacles.Count > 0)
            {
                _inSortingReceptacles[0].OnItemReleasedInReceptacle(this);
            }
            pickedUp = false;
        }
    }
}
