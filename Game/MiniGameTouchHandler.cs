/*
 * Turns EventSystem pointer callbacks (click, down, up, enter, exit) into UnityEvents wired in the
 * Inspector, so listeners can be hooked up without code. Each handler invokes its matching event
 * and discards the PointerEventData.
 */
using UnityEngine.EventSystems;

public class MiniGameTouchHandler : UnityEngine.MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	/// <summary>
	/// Each event is serialized so its listeners are set in the Inspector; listeners receive no
	/// arguments.
	/// </summary>
	[UnityEngine.SerializeField]
	private UnityEngine.Events.UnityEvent OnPointerClickEvent;

	[UnityEngine.SerializeField]
	private UnityEngine.Events.UnityEvent OnPointerDownEvent;

	[UnityEngine.SerializeField]
	private UnityEngine.Events.UnityEvent OnPointerUpEvent;

	[UnityEngine.SerializeField]
	private UnityEngine.Events.UnityEvent OnPointerEnterEvent;

	[UnityEngine.SerializeField]
	private UnityEngine.Events.UnityEvent OnPointerExitEvent;

	public void OnPointerClick( UnityEngine.EventSystems.PointerEventData eventData)
	{
		OnPointerClickEvent.Invoke();
	}

	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{
		OnPointerDownEvent.Invoke();
	}

	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
	{
		OnPointerUpEvent.Invoke();
	}

	public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
	{
		OnPointerEnterEvent.Invoke();
	}

	public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
	{
		OnPointerExitEvent.Invoke();
	}
}
