/*
 * Turns dragging of a photo into slide requests: on each drag step it checks how far the item has
 * moved from its local origin and sends a handler message by name to the facts window.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_Window_Facts_Carousel_Item : UIDragDropItem 
{
    public GameObject windowFacts;

    public UI_Window_Facts_Carousel_Item_Scale carouselItemScale;

    public float xTolerance = 0.01f;
    public float yTolerance = 0.01f;


    protected override void OnDragDropMove(Vector3 delta)
    {
        base.OnDragDropMove(delta);



        // Moving past xTolerance to the right sends DragHandleRight, and past it to the left sends
        // DragHandleLeft; the y check below also runs on every move.
        if (this.gameObject.transform.localPosition.x > xTolerance)
        {
            windowFacts.SendMessage("DragHandleRight");
        }
        else if (this.gameObject.transform.localPosition.x < -xTolerance)
        {
            windowFacts.SendMessage("DragHandleLeft");
        }

        if (this.gameObject.transform.localPosition.y > yTolerance)
        {
            windowFacts.SendMessage("DragHandleRight");
        }
        else if (this.gameObject.transform.localPosition.y < -yTolerance)
        {
            windowFacts.SendMessage("DragHandleRight");
        }

    }
}
