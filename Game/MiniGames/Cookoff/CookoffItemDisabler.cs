/*
 * Restricts interaction to a chosen set of item IDs. DisableItemsExcept finds every enabled
 * draggable item, modifier, producer and drop zone in the scene whose ID is not in the allowed
 * list, then disables and records it. ReEnableItems turns the recorded components back on and
 * forgets them. A producer is judged by the ID of the item prefab it creates, and drop zones with
 * an empty ItemID are never disabled. Only one restriction is active at a time, because a new call
 * first undoes the previous one.
 */
using System.Collections.Generic;
using DG.DeInspektor.Attributes;
using UnityEngine;

namespace MiniGames.Cookoff
{
    public class CookoffItemDisabler : ManagedBehaviour
    {
        #region Variables
        /// <summary>
        /// Filled at runtime with the components this class disabled; only these are re-enabled, so
        /// components switched off by other code stay off.
        /// </summary>
        [SerializeField] private List<CookoffDraggableItem> _dItems = new List<CookoffDraggableItem>();
        [SerializeField] private List<CookoffDraggableModifier> _modItems = new List<CookoffDraggableModifier>();
        [SerializeField] private List<CookoffItemProducer> _producerItems = new List<CookoffItemProducer>();
        [SerializeField] private List<CookoffDropZone> _dropZones = new List<CookoffDropZone>();
        
        /// <summary>
        /// True from a DisableItemsExcept call until the next ReEnableItems.
        /// </summary>
        private bool _itemsAreDisabled;
        #endregion

        #region Methods
        /// <summary>
        /// Behaves like DisableItemsExcept with a one-element list.
        /// </summary>
        public void TestDisable(string inID)
        {
            List<string> ids = new List<string>();
            ids.Add(inID);
            DisableItemsExcept(ids);
        }

        public void DisableItemsExcept(List<string> inIDs)
        {
            if (_itemsAreDisabled)
            {
                ReEnableItems();
            }
            // FindObjectsOfType returns only active objects, and the enabled check skips
            // components that are already off, so those are neither touched nor recorded.
            var dItemsInScene = FindObjectsOfType<CookoffDraggableItem>();
            for (int i = 0; i < dItemsInScene.Length; i++)
            {
                if (dItemsInScene[i].enabled && inIDs.Contains(dItemsInScene[i].ItemID) == false)
                {
                    _dItems.Add(dItemsInScene[i]);
                    dItemsInScene[i].enabled = false;
                }
            }
            
            var modItemsInScene = FindObjectsOfType<CookoffDraggableModifier>();
            for (int i = 0; i < modItemsInScene.Length; i++)
            {
                if (modItemsInScene[i].enabled && inIDs.Contains(modItemsInScene[i].ItemID) == false)
                {
                    _modItems.Add(modItemsInScene[i]);
                    modItemsInScene[i].enabled = false;
                }
            }
            
            var prodItemsInScene = FindObjectsOfType<CookoffItemProducer>();
            for (int i = 0; i < prodItemsInScene.Length; i++)
            {
                if (prodItemsInScene[i].enabled && inIDs.Contains(prodItemsInScene[i].ItemPrefab.ItemID) == false)
                {
                    _producerItems.Add(prodItemsInScene[i]);
                    prodItemsInScene[i].enabled = false;
                }
            }

            var dropZonesInScene = FindObjectsOfType<CookoffDropZone>();
            for (int i = 0; i < dropZonesInScene.Length; i++)
            {
                if (dropZonesInScene[i].enabled
                    && dropZonesInScene[i].ItemID != string.Empty 
                    && inIDs.Contains(dropZonesInScene[i].ItemID) == false)
                {
                    _dropZones.Add(dropZonesInScene[i]);
                    dropZonesInScene[i].enabled = false;
                }
            }
            
            _itemsAreDisabled = true;
        }

        [DeMethodButton]
        public void ReEnableItems()
        {
            // Does nothing when no restriction is active, so repeated calls have no effect.
            if (_itemsAreDisabled)
            {
                for (int i = 0; i < _dItems.Count; i++)
                {
                    //items can be destroyed while disabled
                    if(_dItems[i] != null && _dItems[i].enabled == false)
                        _dItems[i].enabled = true;
                }

                for (int i = 0; i < _modItems.Count; i++)
                {
                    //items can be destroyed while disabled
                    if(_modItems[i] != null && _modItems[i].enabled == false)
                    _modItems[i].enabled = true;
                }

                for (int i = 0; i < _producerItems.Count; i++)
                {
                    //items can be destroyed while disabled
                    if(_producerItems[i] != null && _producerItems[i].enabled == false)
                        _producerItems[i].enabled = true;
                }

                for (int i = 0; i < _dropZones.Count; i++)
                {
                    //items can be destroyed while disabled
                    if(_dropZones[i] != null && _dropZones[i].enabled == false)
                        _dropZones[i].enabled = true;
                }

                // Clearing the lists after re-enabling stops a later call from turning on
                // components that other code disabled afterwards.
                _dItems.Clear();
                _modItems.Clear();
                _producerItems.Clear();
                _dropZones.Clear();
                _itemsAreDisabled = false;
            }
        }
        #endregion
    }
}
