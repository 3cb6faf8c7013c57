/*
 * Holds inspector-assigned references for a Cookoff customer order bubble: blue, yellow and red
 * variants of the background, the timer and the time label, plus an order grid and four order
 * slots. The fields are public, so other code shows, hides and fills these views directly.
 */
using UnityEngine;

public class cookoff_customerBubbleTemplate : MonoBehaviour
{
	
	public GameObject	obj_customerOrderBubble;
	public  UIGrid orderGrid;
	
	[Header("Customer Order Bubble")]
	[SerializeField]
	 public float                  _customerBubbleScale = 1f;
	
	public GameObject obj_customerBubbleBG_blue;
	public GameObject obj_customerBubbleBG_yellow;
	public GameObject obj_customerBubbleBG_red;

	public GameObject obj_timer_blue;
	public GameObject obj_timer_yellow;
	public GameObject obj_timer_red;

	public UILabel lbl_time_blue;
	public UILabel lbl_time_yellow;
	public UILabel lbl_time_red;

	/// <summary>
	/// Four fixed slot sets, each pairing a slot object with its item texture and a checkmark.
	/// </summary>
	public GameObject slot_order_01;
	public UITexture texture_order_01;
	public GameObject checkmark_order_01;

	public GameObject slot_order_02;
	public UITexture texture_order_02;
	public GameObject checkmark_order_02;

	public GameObject slot_order_03;
	public UITexture texture_order_03;
	public GameObject checkmark_order_03;
	
	public GameObject slot_order_04;
	public UITexture texture_order_04;
	public GameObject checkmark_order_04;

	public int _customerBubble_tweenIn = 10;
	public int _customerBubble_tweenOut = 11;

	void Start ()
	{
		
	}
}
