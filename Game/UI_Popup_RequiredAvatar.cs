/*
 * Lists the avatars a player needs for a treasure hunt, a party or a level gate, and lets them
 * jump to the avatar shop. Each Setup overload stores its source, spawns one icon-and-name item
 * per avatar into the grid, repositions the grid and resets the scroll shortly after. GotoStore
 * rebuilds the avatar list from the sources that are set, drops avatars that cannot be bought, and
 * opens the avatar-create window in purchase mode. A loading group stays up until that window
 * exists. OnClose clears the sources and the grid items so the next Setup starts fresh.
 */
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_RequiredAvatar : AJPWWindow
{
    public UIGrid gridAnimals;
    public UIScrollView scrollView;
    public GameObject requiredAvatarItem;
	public UILabel message;
	public UILabel title;
	public GameObject groupShopButtons;
	public GameObject groupOkButton;
	public GameObject groupLoading;

    private TreasureHuntDef _treasureHuntDef;
    private PartyDef _partyDef;
    private LevelDef _partyLevelDef;
    private LevelGate _levelGate;

    /// <summary>
    /// Only this overload accepts a custom message, and it replaces the label text only when that
    /// message is non-empty.
    /// </summary>
    public void Setup(TreasureHuntDef def, EventDelegate del = null, string messageText = "")
    {
        _treasureHuntDef = def;

        if (message != null && !string.IsNullOrEmpty(messageText))
        {
            message.text = messageText;
        }

        for (int i = 0; i < _treasureHuntDef.allowedAvatars.Count; i++)
        {
            AvatarDef avatarDef = _treasureHuntDef.allowedAvatars[i].GetFromChartData<AvatarChartData>();
            SpawnRequiredAvatarItem(avatarDef.iconDefID, avatarDef.localizedNameID);
        }

        SharedUtils.SetActiveUI(groupOkButton, false);
        SharedUtils.SetActiveUI(groupShopButtons, true);

        gridAnimals.Reposition();
        // ResetScroll runs 0.1 s later, after Reposition has laid out the new items.
        Invoke("ResetScroll", 0.1f);
    }

    public void Setup(PartyDef def, EventDelegate del = null)
    {
        _partyDef = def;
        // Party avatars come from the party's level def, which is kept for SetupAvatarCreate.
        _partyLevelDef = _partyDef.levelRef.GetFromChartData<LevelChartData>();

        message.text = LocalizationChartData.GetString("30398");
        for (int i = 0; i < _partyLevelDef.allowedAvatars.Count; i++)
        {
            AvatarDef avatarDef = _partyLevelDef.allowedAvatars[i].GetFromChartData<AvatarChartData>();
            SpawnRequiredAvatarItem(avatarDef.iconDefID, avatarDef.localizedNameID);
        }

        gridAnimals.Reposition();
        Invoke("ResetScroll", 0.1f);

        SharedUtils.SetActiveUI(groupOkButton, false);
        SharedUtils.SetActiveUI(groupShopButtons, true);
    }

    public void Setup(LevelGate gate)
    {
        _levelGate = gate;
        for (int i = 0; i < gate.secretAvatarIds.Count; i++)
        {
            AvatarDef avatarDef = gate.secretAvatarIds[i].GetFromChartData<AvatarChartData>();
            // Unlike the other overloads, this one skips IDs that resolve to no avatar def.
            if (avatarDef != null)
            {
                SpawnRequiredAvatarItem(avatarDef.iconDefID, avatarDef.localizedNameID);
            }
        }

        gridAnimals.Reposition();
        Invoke("ResetScroll", 0.1f);

        SharedUtils.SetActiveUI(groupOkButton, false);
        SharedUtils.SetActiveUI(groupShopButtons, true);
    }

    public void BtnClicked_GotoStore()
    {
        Loading(true);
		SetupAvatarCreate();
    }
	
	private IEnumerator WaitForAvatarCreate()
	{
		// Polls once per frame until the avatar-create window instance exists, then hides the
		// loading group.
		while (UI_Window_AvatarCreate.instance == null)
		{
			yield return null;
		}

		Loading(false);
	}

    private void ResetScroll()
    {
        scrollView.ResetPosition();
    }

    private void SetupAvatarCreate()
    {
        List<string> avatarIds = new List<string>();
        // Every source that is set adds its IDs. The level gate uses GetSecretAvatarIDs here
        // rather than the secretAvatarIds list read in Setup.
        if (_treasureHuntDef != null)
        {
            avatarIds.AddRange(_treasureHuntDef.allowedAvatars);
        }
        if (_partyDef != null)
        {
            avatarIds.AddRange(_partyLevelDef.allowedAvatars);
        }
        if (_levelGate != null)
        {
            avatarIds.AddRange(_levelGate.GetSecretAvatarIDs());
        }

        //Remove avatars that aren't available to buy
        for (int i = avatarIds.Count - 1; i >= 0; i--)
        {
            // Walking backwards keeps indices valid after RemoveAt. For example, with [a, b, c]
            // and b not for sale, i=1 removes b and i=0 still reads a. IDs with no def are kept.
            AvatarDef avatarDef = avatarIds[i].GetFromChartData<AvatarChartData>();
            if (avatarDef != null && !avatarDef.IsAvailableToBuy)
            {
                avatarIds.RemoveAt(i);
            }
        }

        // If nothing is for sale, the popup closes and an informational popup is queued instead of
        // opening the shop.
        if (avatarIds.Count == 0)
        {
            Loading(false);

            Close(true, false);

            string title = LocalizationChartData.GetString("36123");
            string message = LocalizationChartData.GetString("36124");
            SharedUtils.QueuePopup(title, message);

            return;
        }

        List<AvatarDef> avatarDefs = avatarIds.GetFromChartData<AvatarChartData>();
        if (avatarDefs.Count > 0)
        {
            // When several sources are set, the level gate wins, then the party, then the treasure
            // hunt.
            if (_levelGate != null)
            {
                UI_Window_AvatarCreate.Open(avatarDefs, UI_Window_AvatarCreate.SelectionMode.Mode.Purchase, _levelGate.toLevelID);
            }
            else if (_partyDef != null)
            {
                UI_Window_AvatarCreate.Open(avatarDefs, UI_Window_AvatarCreate.SelectionMode.Mode.Purchase, _partyDef);
            }
            else if (_treasureHuntDef  != null)
            {
                UI_Window_AvatarCreate.Open(avatarDefs, UI_Window_AvatarCreate.SelectionMode.Mode.Purchase, _treasureHuntDef);
            }

            StartCoroutine(WaitForAvatarCreate());
        }
        else
        {
            // Reached when the chart lookup returns no defs for the remaining IDs: loading is
            // hidden and the popup closes with no message.
            Loading(false);

            Close(true, false);
        }
    }

    public void BtnClicked_Cancel()
    {
        
        Close();
    }

    private void OnAvatarSelectionClose(Message inMessage)
    {
    }

    protected override void OnClose()
    {
        _partyDef = null;
        _treasureHuntDef = null;
        _levelGate = null;
        // Destroying the spawned items keeps a reopened popup from showing the previous list as
        // well.
        SharedUtils.DestroyChildren(gridAnimals.transform);
        base.OnClose();
    }

    private void SpawnRequiredAvatarItem(string inIconDefID, string inAnimalName)
    {
        // Each item gets the grid as parent, unit scale and zero local position, so Reposition
        // controls where it ends up.
        GameObject go = SharedUtils.Instance(requiredAvatarItem) as GameObject;
        UITexture uiTexture = go.GetComponentInChildren<UITexture>();
        UILabel uiLabel = go.GetComponentInChildren<UILabel>();
        go.transform.parent = gridAnimals.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = CoreSharedUtils.Zero;

        if (uiTexture)
        {
            SharedUtils.SetIconUsingImageDefID(inIconDefID, uiTexture, SharedUtils.EImageQuality.DeviceHigh);
        }
        if (uiLabel)
        {
            uiLabel.text = LocalizationChartData.GetString(inAnimalName);
        }
    }

    private void LoadPartyLevel()
    {
        if (_partyDef != null)
        {
            RoomManager.instance.LoadPartyLevel(_partyDef.defID);
        }
    }

    public void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }
}
