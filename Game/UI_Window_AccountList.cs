/*
 * Shows the saved accounts as a paged list. The list is built from AccountListManager on enable
 * and destroyed on disable, and the login window's version group is hidden while it is open.
 * Deleting an account goes through a yes/no popup, and guest accounts get a second confirmation.
 * DeleteAccount removes the entry from the manager and the page system, and re-selects the first
 * account if the login window had the deleted one selected. If no entries are left, it switches
 * the login window to adding an account.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections;
using System;
using FENSANOR.NGUI;

public class UI_Window_AccountList : AJPWWindow
{
	public UI_PageSystem.PageSystemInfo pageSystemInfo;
	public UI_Btn_AccountSelect AccountBtnPrefab;

	public override void MOnEnable()
	{
		base.MOnEnable();
		// Rebuilds the page system from the manager's current account list each time the window is
		// enabled.
		UI_PageSystem.PageSystemInfo.CreatePageSystem<AccountListItem>(pageSystemInfo, SingletonManagerBase<AccountListManager>.instance.AccountList, AccountBtnPrefab.gameObject);

		if (UI_Window_Account_Login.instance != null)
		{
			SharedUtils.SetActiveUI(UI_Window_Account_Login.instance.groupVersion, false);
		}
	}

	public override void MOnDisable()
	{
		base.MOnDisable();

		// Destroys the page system only if one was created, so a disable before any build does
		// nothing.
		if (pageSystemInfo.pageSystemCloned != null)
		{
			pageSystemInfo.ForceDestroy();
		}

		if (UI_Window_Account_Login.instance != null)
		{
			SharedUtils.SetActiveUI(UI_Window_Account_Login.instance.groupVersion, true);
		}
	}

	public void BtnClicked_SelectAccount(AccountListItem inAccountItem)
	{
		pageSystemInfo.UpdateSelected(inAccountItem);
	}

	public void BtnClicked_DeleteAccount(AccountListItem inAccountItem)
	{
		StartCoroutine(DeleteAccountPopup(inAccountItem));
	}

	/// <summary>
	/// Second confirmation, reached only from DeleteAccountPopup for guest accounts.
	/// </summary>
	private IEnumerator DeleteGuestAccountPopup(AccountListItem inAccountItem)
	{
		yield return null;
		String message = LocalizationChartData.GetString("21025");
		String title = LocalizationChartData.GetString("28217");
		String yes = LocalizationChartData.GetString("2594");
		String no = LocalizationChartData.GetString("2561");

		AJPWWindowManager.QueuePopupYesNo(message, title, delegate (string button)
		{
			if (button == "btn_yes")
			{
				DeleteAccount(inAccountItem);
			}
		}, yes, no);
	}
	private IEnumerator DeleteAccountPopup(AccountListItem inAccountItem)
	{
		// Waits one frame before queueing the popup.
		yield return null;
		String message = LocalizationChartData.GetString("28216");
		String yes = LocalizationChartData.GetString("19638");
		String no = LocalizationChartData.GetString("2561");

		AJPWWindowManager.QueuePopupYesNo(message, String.Empty, delegate (string button)
		{
			// Only the "btn_yes" button acts; any other button closes the popup without changes.
			if (button == "btn_yes")
			{
                if (inAccountItem.IsGuest)
				{
					StartCoroutine(DeleteGuestAccountPopup(inAccountItem));
				}
				else
				{
					DeleteAccount(inAccountItem);
				}
			}
		}, yes, no);
	}

	void DeleteAccount(AccountListItem inAccountItem)
	{
		SingletonManagerBase<AccountListManager>.instance.RemoveAccountFromList(inAccountItem.Username);
		
		pageSystemInfo.DeleteAccount(inAccountItem);
		pageSystemInfo.Refresh();

		// Matches by username, and only when the login window exists.
		bool currentScreenCached = UI_Window_Account_Login.instance != null && UI_Window_Account_Login.instance.SelectedAccount.Username == inAccountItem.Username;
		if (currentScreenCached)
		{
			AccountListItem first = SingletonManagerBase<AccountListManager>.instance.GetFirstAccount();
			UI_Window_Account_Login.instance.AccountSelected(first);
		}

		// Once the list is empty, the login window moves to adding an account, with true passed.
		if (pageSystemInfo.allSearchItems.Count == 0)
		{
			UI_Window_Account_Login.instance.AddAccountSelected(true);
		}
	}

	public void BtnClicked_AddAccount()
	{
		UI_Window_Account_Login.instance.AddAccountSelected();
	}
}
