using System.Collections.Generic;
using UnityEngine;

namespace FENSANOR.NGUI
{
	/// <summary>
	/// The eye wheel of the pet shop: one ring button per pet eye, each showing that eye's model
	/// taken from the pet being bought. Choosing a button gives the pet those eyes.
	/// </summary>
	public class UIPetEyeWheel : UIObjectWheel
	{
		/// <summary>
		/// The eye models of the shop pet, in the order of the pet eye list.
		/// </summary>
		public List<GameObject> eyeObjects = new List<GameObject>();

		private List<AvatarEyeDef> _eyes;
		private UI_Btn_RingMenu[] _buttons;
		private int _selectedIndex;

		public AvatarEyeDef SelectedEye
		{
			get
			{
				if (_eyes == null || _selectedIndex < 0 || _selectedIndex >= _eyes.Count)
				{
					return null;
				}
				return _eyes[_selectedIndex];
			}
		}

		public override void SetupWheel()
		{
			base.SetupWheel();

			_eyes = AvatarEyeChartData.instance.PetUserEyeList;
			eyeObjects.Clear();
			ActorBase pet = UI_Window_PetShop.instance != null ? UI_Window_PetShop.instance.spawnedPetObject : null;
			if (pet != null && pet.Mesh != null)
			{
				List<Transform> meshes = pet.Mesh.EyeMeshes;
				for (int i = 0; i < meshes.Count; i++)
				{
					eyeObjects.Add(meshes[i] != null ? meshes[i].gameObject : null);
				}
			}
			while (eyeObjects.Count < _eyes.Count)
			{
				eyeObjects.Add(null);
			}

			_selectedIndex = 0;
			PetInfo petInfo = UI_Window_PetShop.instance != null ? UI_Window_PetShop.instance.spawnedPetInfo : null;
			for (int i = 0; petInfo != null && i < _eyes.Count; i++)
			{
				if (_eyes[i].defID == petInfo.eyeDefID)
				{
					_selectedIndex = i;
					break;
				}
			}

			_buttons = new UI_Btn_RingMenu[_eyes.Count];
			for (int i = 0; i < _eyes.Count; i++)
			{
				UI_Btn_RingMenu button = SharedUtils.Instance(ButtonTemplate) as UI_Btn_RingMenu;
				button.Setup(this, _eyes[i].iconBundleID, i, this);
				_buttons[i] = button;
				RingMenu.Add(button.gameObject, true);
			}
			if (_buttons.Length > 0)
			{
				RingMenu.Select(_buttons[_selectedIndex].gameObject);
			}
			RingMenu.Reposition();
			UpdateEyeColorsInUI();
		}

		/// <summary>
		/// Gives the eye models in the buttons the shop pet's eye colour.
		/// </summary>
		public void UpdateEyeColorsInUI()
		{
			PetInfo petInfo = UI_Window_PetShop.instance != null ? UI_Window_PetShop.instance.spawnedPetInfo : null;
			if (petInfo == null || !BaseDef.isValidDefID(petInfo.colorEyeDefID) || _buttons == null)
			{
				return;
			}
			for (int i = 0; i < _buttons.Length; i++)
			{
				if (_buttons[i] != null && _buttons[i].petEyeParent != null)
				{
					SharedUtils.ChangeColor(_buttons[i].petEyeParent.gameObject, petInfo.colorEyeDefID);
				}
			}
		}

		private void SetEye(int inIndex)
		{
			if (_eyes == null || inIndex < 0 || inIndex >= _eyes.Count)
			{
				return;
			}
			_selectedIndex = inIndex;
			if (_buttons != null && _buttons[inIndex] != null)
			{
				RingMenu.Select(_buttons[inIndex].gameObject);
			}
			if (UI_Window_PetShop_Customize.instance != null)
			{
				UI_Window_PetShop_Customize.instance.SetEyes(_eyes[inIndex].defID);
			}
		}

		public override void BtnClicked(int inIndex)
		{
			base.BtnClicked(inIndex);
			SetEye(inIndex);
		}

		public override void Next()
		{
			base.Next();
			if (_eyes != null && _eyes.Count > 0)
			{
				SetEye((_selectedIndex + 1) % _eyes.Count);
			}
		}

		public override void Previous()
		{
			base.Previous();
			if (_eyes != null && _eyes.Count > 0)
			{
				SetEye((_selectedIndex - 1 + _eyes.Count) % _eyes.Count);
			}
		}
	}
}
