using UnityEngine;

/// <summary>
/// A book spot in the world or a den: when the local player comes within reach a floating e-book
/// button (UI_EBook) appears over it; tapping the button opens the e-book window.
/// </summary>
public class EBookSplash : ManagedBehaviour
{
	public Transform returnSpawnPoint;
	public float activationDistance = 15f;
	public Vector3 buttonOffset = new Vector3(0f, 2f, 0f);

	private UI_EBook _button;

	public UI_EBook Button
	{
		get
		{
			return _button;
		}
	}

	public override void MUpdate()
	{
		base.MUpdate();

		bool near = Avatar_Local.instance != null
			&& Vector3.Distance(Avatar_Local.instance.transform.position, transform.position) <= activationDistance;
		if (near && _button == null)
		{
			GameObject buttonObject = new GameObject("UI_EBook");
			buttonObject.transform.SetParent(transform, false);
			buttonObject.transform.localPosition = buttonOffset;
			_button = buttonObject.AddComponent<UI_EBook>();
			_button.Setup(this);
		}
		if (_button != null && _button.gameObject.activeSelf != near)
		{
			_button.gameObject.SetActive(near);
		}
	}
}
