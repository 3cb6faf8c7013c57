/*
 * Keeps a stack of AJPWWindow objects parented under this transform and gives each pushed window a
 * draw depth one WindowDepth step above the current top, or StartDepth when the stack is empty.
 * Push reparents the window and zeroes its local position before assigning depth. Pop calls the
 * window's OnPop and removes it from wherever it sits in the list, so Top falls back to the
 * previous entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using FENSANOR;
using FENSANOR.NGUI;
using DG.Tweening;


namespace FENSANOR.NGUI {
[AddComponentMenu("FENSANOR/NGUI/Window Stack (NGUI)")]
[ManagedBehaviourManager("AJPWWindowManager")]
public class UIWindowStack : ManagedBehaviour {
	public int	StartDepth	   = 1000;
	public int	WindowDepth	   = 1000;
	
	private List<AJPWWindow> mStack = new List<AJPWWindow>();
	
	public AJPWWindow Top {
		get {
			return mStack.Count > 0 ? mStack[mStack.Count - 1] : null;
		}
	}
	
	public void Push(AJPWWindow window) {
		if (window != Top) {
			Transform transform		   = window.transform;
			transform.parent		   = this.transform;
			transform.localPosition    = Vector3.zero;

			if (Top) {
				// With the default fields, the first window gets depth 1000, the next 2000 and the
				// third 3000.
				window.Depth = Top.Depth + WindowDepth;
			} else {
				window.Depth = StartDepth;
			}
			
			mStack.Add(window);
		}
	}
	
	/// <summary>
	/// An older UIWindow draws one step above the top as well; it is not kept in the stack.
	/// </summary>
	public void Push(UIWindow window) {
		window.transform.parent = this.transform;
		window.transform.localPosition = Vector3.zero;
		window.Depth = Top ? Top.Depth + WindowDepth : StartDepth;
	}

	public void Pop(UIWindow window) {
		window.OnPop();
	}

	public void Pop(AJPWWindow window) {		   
		window.OnPop();

		if (mStack.Contains(window)) {
			mStack.Remove(window);
		}
	}
}
} // namespace FENSANOR.NGUI
