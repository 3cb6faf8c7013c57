using UnityEngine;

/// <summary>
/// Scrolls the main texture of this object's renderer at a steady speed while enabled (moving
/// lights, water). reset puts the texture back at its starting offset.
/// </summary>
public class UVScroll : MonoBehaviour
{
	public Vector2 speed = new Vector2(0.5f, 0f);
	public string textureName = "_MainTex";

	private Renderer _renderer;
	private Vector2 _offset;

	private Material TargetMaterial
	{
		get
		{
			if (_renderer == null)
			{
				_renderer = GetComponent<Renderer>();
			}
			return _renderer != null ? _renderer.material : null;
		}
	}

	private void Update()
	{
		Material cMaterial = TargetMaterial;
		if (cMaterial == null)
		{
			return;
		}
		_offset += speed * Time.deltaTime;
		// Kept within 0..1 so the offset does not grow without bound.
		_offset.x = Mathf.Repeat(_offset.x, 1f);
		_offset.y = Mathf.Repeat(_offset.y, 1f);
		cMaterial.SetTextureOffset(textureName, _offset);
	}

	public void reset()
	{
		_offset = Vector2.zero;
		Material cMaterial = TargetMaterial;
		if (cMaterial != null)
		{
			cMaterial.SetTextureOffset(textureName, _offset);
		}
	}
}
