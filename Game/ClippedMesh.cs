/*
 * Makes the 3D renderers under this object respect an NGUI panel's clip rectangle and draw just
 * above a backdrop widget. Start swaps each renderer's shader for a clipping variant and pushes
 * the initial bounds. Each Update then copies the backdrop draw call's render queue plus one onto
 * every renderer. When the panel clips, Update also projects the panel's corners to screen space
 * and re-sends the rect to every material, but only when it has changed. All three recursive walks
 * use renderer.material, which gives each object its own material instance.
 */
using UnityEngine;

public class ClippedMesh : MonoBehaviour
{
	public UIWidget backdrop;

	private UIPanel _panel;
	private Material _material;
	/// <summary>
	/// Replaced by the first backdrop queue, because _setInitialQueue forces that first apply
	/// whichever way the value moves.
	/// </summary>
	private int _queue = 4000;
	private int _waitToChangeClip;
	private bool _setInitialQueue;
	/// <summary>
	/// The x and z components take screen x from two panel corners, and y and w take their screen
	/// y. The default covers 0 to 5000 until real bounds are computed.
	/// </summary>
	private Vector4 _lastClipBounds = new Vector4(0, 0, 5000, 5000);

	void Start ()
	{
		_panel = UIPanel.Find(transform);
		SetClipShaderRecursively(transform);
		SetClipBoundsRecursively(transform);
		Update();
	}

	public void SetClipShaderRecursively(Transform inTrans)
	{
		if(inTrans.GetComponent<Renderer>() != null && inTrans.GetComponent<Renderer>().material != null)
		{
			string shaderName = inTrans.GetComponent<Renderer>().material.shader.name;
			// For example, a shader named "Foo HQ" is looked up as "Foo LQ (Clipping)". If no such
			// shader exists, the original shader stays.
			string clipShaderName = shaderName.Replace("HQ","LQ") + " (Clipping)";

			Shader clipShader = Shader.Find(clipShaderName);
            if(clipShader != null)
            {
			    inTrans.GetComponent<Renderer>().material.shader = clipShader;
            }

		}

		foreach(Transform trans in inTrans)
		{
			// Children named FX and their subtrees keep their shaders, although the bounds and
			// queue walks still reach them.
			if(trans.name != "FX")
				SetClipShaderRecursively(trans);
		}
	}

	public void SetClipBoundsRecursively(Transform inTrans)
	{
		if(inTrans.GetComponent<Renderer>() != null && inTrans.GetComponent<Renderer>().material != null)
		{
			inTrans.GetComponent<Renderer>().material.SetVector("_ClipRect", _lastClipBounds);
		}

		foreach(Transform trans in inTrans)
		{
			SetClipBoundsRecursively(trans);
		}
	}

	public void SetClipQueueRecursively(Transform inTrans)
	{
		if(inTrans.GetComponent<Renderer>() != null && inTrans.GetComponent<Renderer>().material != null)
		{
			inTrans.GetComponent<Renderer>().material.renderQueue = _queue ;
		}

		foreach(Transform trans in inTrans)
		{
			SetClipQueueRecursively(trans);
		}
	}

	void Update()
	{
		if(backdrop != null && backdrop.drawCall != null)
		{
			int draw = backdrop.drawCall.renderQueue + 1;
			if(_queue != draw )
			{
				// Example: the queue is 3001 and the backdrop drops so that draw is 2502. The
				// first Update only bumps the wait counter, and the next Update applies 2502
				// through the second branch. Rises apply at once.
				if(draw < _queue && _setInitialQueue && _waitToChangeClip == 0)
				{
					_waitToChangeClip++;
				}//in the special case where it went from a higher one down we need to delay
				//one cycle to avoid strange flickering issues on the backdrops
				else if(draw > _queue || _waitToChangeClip > 0 || !_setInitialQueue)
				{
					_queue = draw;
					SetClipQueueRecursively(transform);
					_waitToChangeClip = 0;
					_setInitialQueue = true;
				}
			}
		}
		if(_panel.hasClipping == true)
		{
			Vector4 clipBounds = Vector4.zero;
			Vector3[] corners =  _panel.worldCorners;
			UICamera cam = UICamera.FindCameraForLayer(_panel.gameObject.layer);
			Camera uiCam = cam.cachedCamera;

			Vector2 bottomLeft = uiCam.WorldToScreenPoint(corners[1]);
			Vector2 topRight = uiCam.WorldToScreenPoint(corners[3]);

			clipBounds.x = bottomLeft.x;

			clipBounds.z = topRight.x;

			clipBounds.y = topRight.y;
			clipBounds.w = bottomLeft.y;


			// Unity's Vector4 equality is approximate, so sub-epsilon movement does not re-walk
			// the hierarchy.
			if(_lastClipBounds != clipBounds)
			{
				_lastClipBounds = clipBounds;
				SetClipBoundsRecursively(transform);
			}
		}
	}
}
