/*
 * Makes a pack UI element clickable. A leader icon shows a popup, a crest opens that pack's info
 * window, and an allegiance icon opens the allegiance window. MStart adds a collider and a button
 * sized to the widget bounds only when no collider exists.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_PackUXHelper : ManagedBehaviour {

	public Type type;
	public enum Type {
		LeaderIcon,
		Crest,
		Allegiance
	}

	public override void MStart ()
	{
		base.MStart ();
		_collider = gameObject.GetComponent<BoxCollider>();
		// If a collider already exists, no button is added, so the Crest enable and disable steps
		// are skipped.
		if(_collider == null) {
			_collider = gameObject.AddComponent<BoxCollider>();
			_button = gameObject.AddComponent<UIButton>();
			_button.hover = Color.white;
			_button.pressed = SharedUtils.SetColor(200, 200, 200);
			_button.defaultColor = Color.white;
			Bounds bounds = GetComponent<UIWidget>().CalculateBounds();
			_collider.size = bounds.size;
			_collider.center = bounds.center;
		}
		switch(type) {
		case Type.Crest:
			if(_button) {
				_button.isEnabled = false;
			}
			break;
		}
		if(useMyPack && PackManager.myPackInfo != null) {
			_alpha = PackManager.myPackInfo.packAllegiance;
			_packID = PackManager.myPackInfo.packId;
		}

	}

	void OnClick() {
		switch(type) {
		case Type.LeaderIcon:
			AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("44794"), string.Empty);
			break;

		case Type.Crest:
			// A pack id of 0 or less, as before SetPackID or useMyPack supplies one, makes the
			// crest click do nothing.
			if(_packID > 0) {
				UI_Window_PackInfo.OpenWindow(_packID);
			}
			break;

		case Type.Allegiance:

			UI_Window_PackAllegiance.Open(_alpha, true);
			break;
		}
	}

	public void SetPackID(int inID) {
		if(type == Type.Crest) {
			_packID = inID;
			if(_button) {
				_button.isEnabled = true;
			}
		}
	}

	public void SetPackAllegiance(PackAlpha inAlpha) {
		_alpha = inAlpha;
	}


	private BoxCollider _collider;
	private UIButton _button;
	private int _packID;
	private PackAlpha _alpha;
	public bool useMyPack = false;
}
