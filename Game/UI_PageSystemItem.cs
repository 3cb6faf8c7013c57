/*
 * Stores a ready flag, a page reference and an index.
 */
using UnityEngine;

public class UI_PageSystemItem : ManagedBehaviour
{

	public bool itemReady{get;set;}
	
	
	public UI_PageSystemPage pageSystemPage { get;set;}
	
	public int index { get;set;}
}
