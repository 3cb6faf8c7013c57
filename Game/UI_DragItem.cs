/*
 * Changes NGUI's drag-and-drop release so that a drop only counts when Dropped accepts it. On
 * release, the item re-enables its button or collider and looks for a container above the surface.
 * It then either moves under that container with z set to zero or goes back to its old parent, and
 * afterwards refreshes the grid, table and scroll view. Dropped only handles trade items: a drop
 * onto a trade list asks the trade window to add the item, and a drop onto any other container
 * removes it from the trade list. When cloneOnDrag is set, the dragged object is destroyed
 * instead.
 */
using UnityEngine;



public class UI_DragItem : UIDragDropItem 
{
    protected override void OnDragDropRelease(GameObject surface)
    {
        if (!cloneOnDrag)
        {
            mTouchID = int.MinValue;

            // Re-enable the collider
            if (mButton != null)
            {
                mButton.isEnabled = true;
                
            }
            else if (mCollider != null)
            {
                mCollider.enabled = true;

                
            }

            // Is there a droppable container?
            UIDragDropContainer container = surface ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;

            bool wasDropped = false;
            if(container != null)
            {
                wasDropped = Dropped(container);
            }

            if (wasDropped)
            {
                // Container found -- parent this object to the container
                transform.parent = (container.reparentTarget != null) ? container.reparentTarget : container.transform;
                // Setting z to zero keeps the item on the container's plane.
                Vector3 pos = transform.localPosition;
                pos.z = 0f;
                transform.localPosition = pos; 
            }
            else
            {
                // No valid container under the mouse -- revert the item's parent
                transform.parent = mParent;
            }

            // Update the parent and the grid
            mParent = transform.parent;
            mGrid = NGUITools.FindInParents<UIGrid>(mParent);
            mTable = NGUITools.FindInParents<UITable>(mParent);

            // Re-enable the drag scroll view
            if (mDragScrollView != null) StartCoroutine(EnableDragScrollView());

            // Notify the widgets that the parent has changed
            NGUITools.MarkParentAsChanged(gameObject);
            if (mTable != null) mTable.repositionNow = true;
            if (mGrid != null) mGrid.repositionNow = true;
        }
        else NGUITools.Destroy(gameObject);
    }

    public bool Dropped(UIDragDropContainer container)
    {
        bool wasDroppedValid = false;
        // Items without UI_Trade_Item are never accepted, so they always go back to their old
        // parent.
        UI_Trade_Item tradeItem = GetComponent<UI_Trade_Item>();
        if (tradeItem)
        {
            UI_Window_Trade tradeWindow = AJPWWindowManager.GetWindow("UI_Window_Trade") as UI_Window_Trade;
            UI_Window_Trade_List_Base tradeContainer = container.GetComponentInParent<UI_Window_Trade_List_Base>();
            if (tradeContainer)
            {
                // The trade window's answer decides whether the drop is accepted; a refused add
                // sends the item back.
                wasDroppedValid = tradeWindow.AddItemToTradeList(tradeItem);
            }
            else
            {
                tradeWindow.RemoveItemFromTradeList(tradeItem);
                wasDroppedValid = true;
            }
        }
        // Removes only this drag component, not the item itself; Destroy takes effect at the end
        // of the frame, so OnDragDropRelease still reparents the item.
        if (wasDroppedValid) Destroy(this);
        return wasDroppedValid;
    }
}
