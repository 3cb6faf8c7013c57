using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The accounts remembered on this device, most recent first, kept in PlayerPrefs
/// ("AccountList", JSON). A login adds or refreshes its account; the avatar and pet look are saved
/// whenever the local player's avatar changes, so the list can show them before login.
/// </summary>
public class AccountListManager : SingletonManagerBase<AccountListManager>
{
	public const string SAVE_KEY = "AccountList";

	private List<AccountListItem> _accounts;

	public List<AccountListItem> AccountList
	{
		get
		{
			if (_accounts == null)
			{
				Load();
			}
			return _accounts;
		}
	}

	public AccountListItem GetFirstAccount()
	{
		return AccountList.Count > 0 ? AccountList[0] : null;
	}

	public AccountListItem GetAccount(string inUserName)
	{
		return AccountList.Find(a => string.Equals(a.Username, inUserName, System.StringComparison.OrdinalIgnoreCase));
	}

	/// <summary>
	/// Puts the account first in the list (made when new) with the given password and token.
	/// </summary>
	public void AddAccountToList(string inUserName, string inPassword, string inToken)
	{
		if (string.IsNullOrEmpty(inUserName))
		{
			return;
		}
		AccountListItem item = GetAccount(inUserName);
		if (item == null)
		{
			item = new AccountListItem();
			item.Username = inUserName;
		}
		AccountList.Remove(item);
		AccountList.Insert(0, item);
		item.Password = inPassword;
		item.Token = inToken;
		if (UserInfo.Me != null && string.Equals(UserInfo.Me.UserName, inUserName, System.StringComparison.OrdinalIgnoreCase))
		{
			item.IsGuest = UserInfo.Me.IsGuest;
		}
		Save();
	}

	public void RemoveAccountFromList(string inUserName)
	{
		AccountListItem item = GetAccount(inUserName);
		if (item != null)
		{
			AccountList.Remove(item);
			Save();
		}
	}

	/// <summary>
	/// Saves the look of the user's current avatar and pet into its account entry (only the local
	/// player's account is in the list).
	/// </summary>
	public void SaveAvatarInfo(UserInfo inUser)
	{
		if (inUser == null)
		{
			return;
		}
		AccountListItem item = GetAccount(inUser.UserName);
		if (item == null)
		{
			return;
		}
		if (inUser.CurrentAvInfo != null)
		{
			item.AvatarData = inUser.CurrentAvInfo.ToBase64String();
		}
		item.PetData = inUser.CurrentPetInfo != null ? inUser.CurrentPetInfo.ToBase64String() : null;
		Save();
	}

	private void Load()
	{
		_accounts = new List<AccountListItem>();
		string text = PlayerPrefs.GetString(SAVE_KEY, string.Empty);
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		JsonData list = JsonMapper.ToObject(text);
		for (int i = 0; i < list.Count; i++)
		{
			JsonData a = list[i];
			AccountListItem item = new AccountListItem();
			item.Username = Read(a, "user");
			item.Password = Read(a, "password");
			item.Token = Read(a, "token");
			item.IsGuest = Read(a, "guest") == "1";
			item.AvatarData = Read(a, "avatar");
			item.PetData = Read(a, "pet");
			_accounts.Add(item);
		}
	}

	private static string Read(JsonData inData, string inKey)
	{
		return inData.Keys.Contains(inKey) && inData[inKey] != null ? (string)inData[inKey] : null;
	}

	private void Save()
	{
		JsonData list = new JsonData();
		list.SetJsonType(JsonType.Array);
		foreach (AccountListItem item in AccountList)
		{
			JsonData a = new JsonData();
			a["user"] = item.Username;
			a["password"] = item.Password;
			a["token"] = item.Token;
			a["guest"] = item.IsGuest ? "1" : "0";
			a["avatar"] = item.AvatarData;
			a["pet"] = item.PetData;
			list.Add(a);
		}
		PlayerPrefs.SetString(SAVE_KEY, list.ToJson());
		PlayerPrefs.Save();
	}
}
