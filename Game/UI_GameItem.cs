/*
 * One mini-game entry in a list. Setup shows a loading group, sets the localized name and starts
 * loading the icon. A click either starts a PvP invite flow through UI_Window_WaitingForPlayer,
 * offers to join the buddy's room, or shows a message when no invite can be sent. The def and user
 * stored by Setup are used later, when the waiting window has loaded.
 */
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_GameItem : ManagedBehaviour
{
	public UILabel labelGameName;
	public UITexture textureGameIcon;
	private MiniGameDef def;
    private UserInfo _user;

    public GameObject groupLoading;

    public void Setup(MiniGameDef inDef, UserInfo inUser)
    {
		Loading(true);
		
    	def = inDef;

        _user = inUser;

		labelGameName.text = LocalizationChartData.GetString(def.localizedNameID);

        GCR.instance.StartCoroutine(SetTexture(inDef));
    }

    private void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }

    private IEnumerator SetTexture(MiniGameDef inDef)
    {
        LevelDef levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(inDef.levelRef);

        // Both the level def and the image def must exist. If either is missing, the coroutine
        // stops early and the loading group stays shown.
        if (levelDef == null)
        {
            yield break;
        }

        ImageDef imgDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(inDef.imageRef);

        if (imgDef == null)
        {
            yield break;
        }

        yield return GCR.instance.StartCoroutine(SharedUtils.DownloadIconUsingImageDef(imgDef, textureGameIcon, SharedUtils.EImageQuality.DeviceLow));
		
		Loading(false);
	}
	
	public void BtnClicked_Game()
    {
        if(MinigameXtHandler.canSendPvpInvite() && UI_BuddyCard.instance != null)
		{
		    if (UI_BuddyCard.instance.IsOnMyServer)
		    {
		        // When this avatar already hosts a PvP game, that game is closed first. The
		        // waiting window opens only after the cancel message arrives.
		        if (Avatar_Local.instance.info.hostPvpDef != null)
		        {
		            Avatar_Local.instance.ActorUI.CloseHostPVP();
		            CoreMessageManager.AddListener("Network.ucpvp", OnHostPVPCanceled);
		        }
		        else
		        {
                    GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_WaitingForPlayer", OnWaitingForPlayerLoaded));
		        }
			}
		    else
		    {
		        AJPWWindowManager.QueuePopupYesNo(LocalizationChartData.GetString("21559"), "",
		            delegate(string button)
		            {
		                if (button == "btn_yes" && UI_BuddyCard.instance)
		                {
		                    UI_BuddyCard.instance.BtnClicked_JoinRoom();
		                }
		            },
		            LocalizationChartData.GetString("20491"),
		            LocalizationChartData.GetString("2551")
		            );
		    }
		}
		else
		{
			AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("19731"), "", null, null);
        }
	}

    void OnHostPVPCanceled(Message inMessage)
    {
        int userId = inMessage.GetParam<int>("sfsUserId");
        string defId = inMessage.GetParam<string>("defID");
        // Only the cancel for this local user with defID "0" counts. Other messages are ignored
        // and the listener stays registered.
        if (userId == Avatar_Local.instance.userInfo.sfsUserId && defId == "0")
        {
            GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_WaitingForPlayer", OnWaitingForPlayerLoaded));
            CoreMessageManager.RemoveListener("Network.ucpvp", OnHostPVPCanceled);
        }
    }

    void OnWaitingForPlayerLoaded(AJPWWindow inWindow)
    {
        // The window is looked up by name. If it is missing or of another type, nothing is set up
        // or sent.
        var window = AJPWWindowManager.GetWindow("UI_Window_WaitingForPlayer") as UI_Window_WaitingForPlayer;
        if (window != null)
        {
            window.Setup(def, _user);
            AJPWWindowManager.CloseAll(true);
            // The invite carries this item's game defID and _user's user name.
            MinigameXtHandler.sendMinigamePvpInvite(def.defID, _user.GetUserName());
        }
    }
}
