/*
 * Gives every UIWidget in _uiWidgets the same color, and does nothing when the array is null.
 */
using UnityEngine;

public class PaintingUI_Colorable : MonoBehaviour
{
	public UIWidget[] _uiWidgets = null;

	public void SetColor(Color inColor)
	{
		if(_uiWidgets != null)
		{
			for(int i = 0; i < _uiWidgets.Length; ++i)
			{
				_uiWidgets[i].color = inColor;
			}
		}
	}
}
