/*
 * Shows one saved account as a button in a paged list. Setup takes the account's display name and
 * avatar info, marks whether it is the selected account, and starts two coroutines: one builds the
 * avatar model under a fresh attachment object, and the other plays a random pick-me animation.
 * The page item's itemReady flag stays false while that model setup runs. Clicks are forwarded to
 * the login window and its account list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_Btn_AccountSelect : ManagedBehaviour
{
	public UI_PageSystemItem pageSystemItem { get; private set; }
	
	ActorBase _spawnedAvatar = null;
	public ActorInfo avatarInfo { get; set; }
	public ActorBase spawnedAvatar { get { return _spawnedAvatar; } }
	
	/// <summary>
	/// Accessory list returned with the avatar info in Setup; it is handed to the spawned avatar as
	/// its override accessories.
	/// </summary>
	List<ClothingInfo> _avatarAccessories = null;
	
	public Transform avatarParent;
	bool _avatarIsSpawned = false;
	public bool avatarLoaded = false;
	public UISprite spriteBackground;
	private GameObject _attachGameObject = null;
	public GameObject groupNameLabel;
	public GameObject groupIsCurrent;
	public GameObject groupIsReadyForLogin;
	public Transform tweenTransform;
	
	public AccountListItem account;
	
	public GameObject groupLoading;
	public UIButton button;
	
	public UILabel label;
	
	[Header("Level")]
	public UILabel labelLevel;
	
	public GameObject DeleteBtn;
	private UI_Window_Account_Login _window;
    private bool _isSelected;

    public void Setup(AccountListItem accountItem, UI_PageSystemItem inPageSystemItem)
	{
		this.DeleteBtn.SetActive(false);
		
		this.pageSystemItem = inPageSystemItem;
		
		this.account = accountItem;
		
		this._window = UI_Window_Account_Login.instance;
		
		this.avatarInfo = accountItem.GetAvatarInfo(out this._avatarAccessories);
		
		this.label.text = accountItem.GetUsernameForDisplay();
		
		string name = this.label.text;
		
		this.gameObject.name = name;
		
        this.UpdateIsSelected();

        this.StartCoroutine(this.SpawnObject());
		
		this.StartCoroutine(this.RandomPickMeAnim());
		
		this.labelLevel.text = string.Empty;
	}

    private IEnumerator ShowCloseBtn()
    {
        yield return null;
        this.DeleteBtn.SetActive(true);
    }

    public void UpdateIsSelected()
    {
        // When the window has a selected account, usernames are compared with it; otherwise they
        // are compared with the window's saved username.
        this._isSelected = false;

        if (this._window.SelectedAccount != null)
        {
            this._isSelected = this.account.Username == this._window.SelectedAccount.Username;
        }
        else
        {
            this._isSelected = this.account.Username == this._window.SavedUsername;
        }

        SharedUtils.SetActiveUI(this.groupIsCurrent, this._isSelected);

        if (this._isSelected == true)
        {
            // The delete button appears one frame later through a coroutine run on GCR.instance
            // instead of this component; unselected rows hide it at once.
            GCR.instance.StartCoroutine(this.ShowCloseBtn());
        }
        else
        {
            this.DeleteBtn.SetActive(false);
        }
    }
	
	private IEnumerator SpawnObject ()
	{
		this.pageSystemItem.itemReady = false;
		
		while (this.gameObject.activeInHierarchy == false)
		{
			yield return null;
		}
		
		// Destroy only takes effect at the end of the frame, hence the yield; destroying the old
		// attachment also destroys any avatar parented under it.
		if (this._attachGameObject != null)
		{
			Destroy(this._attachGameObject);
			yield return null;
		}
		
		this._attachGameObject = new GameObject("Attachment");
		this._attachGameObject.transform.parent = this.avatarParent;
		this._attachGameObject.transform.localPosition = CoreSharedUtils.Zero;
		this._attachGameObject.transform.localRotation = CoreSharedUtils.Identity;
		this._attachGameObject.transform.localScale = CoreSharedUtils.One;
		this._attachGameObject.SetLayerRecursively(this.avatarParent.gameObject.layer);
		
		// An avatar is spawned only when none exists and avatar info is present; the callback
		// passed to CreateAvatarNow clears the loading state and activates the avatar.
		if (this.spawnedAvatar == null)
		{
			if (this.avatarInfo != null)
			{
				this.Loading(true);
				
				this._spawnedAvatar = AvatarManager.CreateAvatarNow(
					"26494",
					this.avatarInfo,
					Vector3.zero,
					Quaternion.identity,
					(inActorInfo) =>
					{
						this.Loading(false);
						
						if (this._spawnedAvatar != null)
						{
							CoreSharedUtils.SetActive(this._spawnedAvatar.gameObject, true);
						}
					}
					);

                this._spawnedAvatar.transform.SetLayer(this._attachGameObject.layer);
                this._spawnedAvatar.transform.parent = this._attachGameObject.transform;
                this._spawnedAvatar.transform.localPosition = CoreSharedUtils.Zero;
                this._spawnedAvatar.transform.localScale = CoreSharedUtils.One;

                // Only the Y axis is turned, by the definition's uiDaisRotation in degrees.
                Vector3 rot = new Vector3(0, this.avatarInfo.avatarInfo.Def.uiDaisRotation, 0);
                this._spawnedAvatar.transform.localRotation = Quaternion.Euler(rot);

                this._spawnedAvatar.overrideAccessories = this._avatarAccessories;
                
				GCR.instance.StartCoroutine(AdjustAvatarParticles());
			}
		}
		else
		{
			CoreSharedUtils.SetActive(this._spawnedAvatar.gameObject, true);
		}
		
		// itemReady covers this setup only; model loading is shown separately by the loading
		// group.
		this.pageSystemItem.itemReady = true;
	}
	
	private IEnumerator AdjustAvatarParticles()
	{
		// Waits until the avatar, its mesh and its accessories are all built, then stops every
		// particle system under the avatar.
		while (
			this._spawnedAvatar == null || this._spawnedAvatar.Mesh == null || this._spawnedAvatar.Mesh.finishedBuildingAccessories == false
			)
		{
			yield return null;
		}
		
		var particles = this._spawnedAvatar.gameObject.GetComponentsInChildren<ParticleSystem>();
		
		for (int i = 0; i < particles.Length; i++)
		{
			if (particles[i] != null)
			{
				particles[i].Stop();
			}
		}
	}
	
	/// <summary>
	/// Shows the loading group and disables the button while loading; isLoading reads the same
	/// group's active state.
	/// </summary>
	public void Loading(bool inBool)
	{
		SharedUtils.SetActiveUI(this.groupLoading, inBool);
		
		if (this.button != null)
		{
			this.button.isEnabled = !inBool;
		}
	}
	
	public bool isLoading
	{
		get
		{
			return this.groupLoading.activeSelf;
		}
	}
	
	private IEnumerator RandomPickMeAnim()
	{
		while (true)
		{
			while (this.gameObject.activeInHierarchy == false)
			{
				yield return null;
			}
			
			// The integer overload of Random.Range excludes its maximum, so each wait is 2 to 14
			// whole seconds; the loop pauses while the row is inactive.
			yield return new WaitForSeconds(UnityEngine.Random.Range(2, 15));
			
			if (this._spawnedAvatar != null && this._spawnedAvatar.Mesh != null)
			{
				this._spawnedAvatar.Mesh.PlayAnim("Selection_PickMe", true);
			}
			
			yield return null;
		}
	}
	
	public void BtnClicked_AccountButton()
	{
		// The login window is told of the selection first, then the account list handles the same
		// account.
		this._window.AccountSelected(this.account);
		
		this._window.windowAccountList.BtnClicked_SelectAccount(this.account);
	}

    public void BtnClicked_DeleteAccountButton()
    {
        this._window.windowAccountList.BtnClicked_DeleteAccount(this.account);
    }
}
