/*
 * Handles room join replies. On success it stores the local user's avatar and shard, works out the
 * room's display name and level, shows the name on the HUD and publishes "rj.success". On failure
 * it maps the server's error code to a localization id and publishes "rj.fail". A node hop
 * switches servers, then OnSwitchServer replays the pending join kept in RoomXtHandler. Apart from
 * the node hop cases, each reply ends by clearing that pending join.
 */
using UnityEngine;
using System;

namespace Xt
{
	internal static class RoomHandler
	{
		/// <summary>
		/// Only a successful reply leads anywhere. It joins level def "18713" through the LevelDef
		/// overload, which appends "|tutorial" and the user name when that level is a tutorial
		/// level.
		/// </summary>
		public static void HandleRoomJoinTutorial(RoomJoinTutorialMessage inMessage)
		{
			if (inMessage.Success)
			{
				LevelDef levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID("18713", true);
				RoomXtHandler.RequestJoinRoom(levelDef, false);
			}
		}

		public static void HandleJoinRoom(RoomJoinMessage inMessage)
		{
			// A null ErrorMessage means success. Any non-null value, even an empty one, takes the
			// error branch, where an unmatched code ends up as "17102".
			if (inMessage.ErrorMessage == null)
			{
				UserInfo.Me.AvatarInvId = inMessage.AvatarInvId;
				UserInfo.Me.Shard = inMessage.Shard;
				string roomName = inMessage.DisplayName;
				string nameAppend = inMessage.DisplayNameDefId;
				LevelDef levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(inMessage.RoomDefId, true);

				if (levelDef == null)
				{
					// An unknown room def is reported as a failed join with the generic "17102"
					// text, and the pending join state is cleared before the early return.
					CoreMessageManager.SendMessage<RoomJoinFailedMessage>(NetworkManager.NETWORK_MESSAGE + "rj.fail", new RoomJoinFailedMessage(null, "17102", null, LanguageId.English));
					RoomXtHandler.joinRoomName = string.Empty;
					RoomXtHandler.roomJoinType = RoomJoinType.None;
					return;
				}

				//Den PreviewRoom
				if(inMessage.RoomDefId == "35194")
				{
					DenDef denDef = ChartDataObject<DenDef, DenChartData>.GetDefWithDefID(DenXtHandler.DEN_PREVIEW_ROOM_DEF_ID.ToString(), true);
					roomName = LocalizationChartData.GetString(denDef.localizedName);
					nameAppend = string.Empty;
					//fetch Den levelDef
					levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(denDef.levelRef, true);
					DenMusicSwitcher.SetDenMusic(levelDef.MusicTrackID);
				}
				//Pack Hideout room - den def id and pack short name come from the room name
				else if(inMessage.RoomDefId == "28929")
				{
					// The room name is split at '|' or '#', and the second piece is split at
					// commas. For example, "x|123,ABC" gives den def "123" and short name "ABC".
					// With fewer than two comma parts, the reply's display name and level stay as
					// they are.
					string[] splitRoomArr = inMessage.RoomName.Split(new char[]{'|','#'})[1].Split(',');
					
					if(splitRoomArr.Length > 1)
					{
						string denDefId = splitRoomArr[0];
						string packShortName = splitRoomArr[1];
						DenDef defDef = ChartDataObject<DenDef, DenChartData>.GetDefWithDefID(denDefId, true);
						levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(defDef.levelRef, true);

						roomName = LocalizationChartData.Format("28957", packShortName);
						nameAppend = string.Empty;
					}
				}
				else
				{
					// Only den and hideout level types rename the room. Any other type keeps the
					// reply's display name and def id suffix.
					switch (levelDef.levelType)
					{
						case ELevelType.DEN:
							//check if User's Den
							if (roomName.Equals(UserInfo.Me.UserName, StringComparison.OrdinalIgnoreCase))
							{
								roomName = LocalizationChartData.GetString("21145");
							}
							else
							{
								// A name containing "-" is replaced by text "20970" before the
								// owner lookup, so the lookup runs on that text.
								if (roomName.Contains("-"))
								{
									roomName = LocalizationChartData.GetString("20970");
								}

								// If the owner is known locally, the name is formatted at once.
								// Otherwise the HUD first shows the raw name set below, and is
								// updated when the "ag" reply arrives.
								UserInfo roomOwnerUI = UserInfo.GetByUserName(roomName);
								if (roomOwnerUI != null)
								{
									roomName = LocalizationChartData.Format("28956", roomOwnerUI.GetUserName(true));
								}
								else
								{
									// Assigning the callback after declaring it lets the lambda
									// remove its own listener after the first "ag" reply, whether
									// or not the name matched.
									Action<AvatarGetMessage> agCallback = null;
									agCallback = (AvatarGetMessage agMsg) =>
									{
										if (agMsg.AvatarInfo.userName == roomName) // check to make sure correct room name
										{
											UI_HUD.instance.SetRoomName(LocalizationChartData.Format("28956", agMsg.AvatarInfo.userInfo.GetUserName(true)), null);
										}
										CoreMessageManager.RemoveListener(NetworkManager.NETWORK_MESSAGE + "ag", agCallback);
									};
									CoreMessageManager.AddListener(NetworkManager.NETWORK_MESSAGE + "ag", agCallback);
									AvatarXtHandler.RequestAvatarGet(roomName, false);
								}
							}

							break;

						case ELevelType.HIDEOUT:
							// Hideout rooms are always named from the local user's own pack,
							// whatever the reply says.
							roomName = LocalizationChartData.Format("45103", PackManager.myPackInfo.NameForDisplay);
							break;
					}
				}

				// With no HUD instance the name is not shown, but "rj.success" is still published.
				if(UI_HUD.instance)
				{
					UI_HUD.instance.SetRoomName(roomName, nameAppend);
				}
				CoreMessageManager.SendMessage<RoomJoinSuccessMessage>(NetworkManager.NETWORK_MESSAGE + "rj.success", new RoomJoinSuccessMessage(levelDef, roomName, nameAppend, inMessage));
			}
			else
			{
				// errorMessage starts as the raw code, and only the "A" case replaces it.
				// errorLocalization stays null for "A" and "LC".
				string errorMessage = inMessage.ErrorMessage;
				string errorLocalization = null;

				switch (inMessage.ErrorMessage)
				{
				case "N":
					if (inMessage.NewNodeIpOnNodeHop == "null")
					{
						//Shouldn't hit here but if it does just send join failed back to the gui startup components
						CoreMessageManager.SendMessage<RoomJoinFailedMessage>(NetworkManager.NETWORK_MESSAGE + "rj.fail", new RoomJoinFailedMessage(null, "17102", null, LanguageId.English));
						return;
					}
					else 
					{
						// Registers for the switch notice before switching. It returns without
						// clearing the pending join, because OnSwitchServer needs joinRoomName and
						// roomJoinType to repeat the join.
						CoreMessageManager.AddListener(NetworkManager.NETWORK_MESSAGE + "OnSwitchServer", OnSwitchServer);
						NetworkManager.SwitchServer(inMessage.NewNodeIpOnNodeHop);
					}
					return;

				case "A":
					// Lists the localized names of the level's allowed avatars, one per line,
					// inside text "18690". If the level def is unknown, the raw code "A" stays as
					// the message.
					LevelDef levelDefAvatarRestricted = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(inMessage.RoomDefId, true);
					if (levelDefAvatarRestricted != null)
					{
						System.Text.StringBuilder avatarNames = new System.Text.StringBuilder();
						for (int i = 0; i < levelDefAvatarRestricted.allowedAvatars.Count; ++i)
						{
							avatarNames.AppendLine(LocalizationChartData.GetString(ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(levelDefAvatarRestricted.allowedAvatars[i], true).localizedNameID));
						}
						errorMessage = LocalizationChartData.Format("18690", avatarNames.ToString());
					}
					break;

				case "BSJ":
					errorLocalization = "17102";
					break;

				case "SSJ":
					errorLocalization = "18666";
					break;

				case "LC":
					//Tell the user the language was changed to the server's language
					string information = LocalizationChartData.GetString("44497");
					string serverLanguageInfo = LanguageIDUtil.GetLanguageString(inMessage.LanguageOnLanguageChange);
					information = string.Format(information, serverLanguageInfo);
					AJPWWindowManager.QueuePopupOK(information, string.Empty, null, null);
					break;

				case "DPFM":
					// Redirects to level def "1446" and publishes no "rj.fail".
					LevelDef lobbyLevelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID("1446", true);
					RoomXtHandler.RequestJoinRoom(lobbyLevelDef);
					RoomXtHandler.joinRoomName = string.Empty;
					RoomXtHandler.roomJoinType = RoomJoinType.None;
					return;

				// This code is matched as a literal sentence, not a short code.
				case "This room is currently full":
					errorLocalization = "17101";
					break;

				case "HWL":
					errorLocalization = "45191";
					break;

				default:
					errorLocalization = "17102";
					break;
				}


				CoreMessageManager.SendMessage<RoomJoinFailedMessage>(NetworkManager.NETWORK_MESSAGE + "rj.fail", new RoomJoinFailedMessage(errorMessage, errorLocalization, inMessage.NewNodeIpOnNodeHop, inMessage.LanguageOnLanguageChange));
			}
			RoomXtHandler.joinRoomName = string.Empty;
			RoomXtHandler.roomJoinType = RoomJoinType.None;
		}

		/// <summary>
		/// Removes itself first, so it runs once per hop. A den join repeats with the stored name
		/// and RT_PARAM_GET_SHARD_FROM_DEN. A hideout join needs nothing stored. Any other join
		/// repeats using the part of joinRoomName before '@', with isNodeSwitch true to pass the
		/// pending-join check. For example, "room@x" becomes "room".
		/// </summary>
		private static void OnSwitchServer(Message inMessage)
		{
			CoreMessageManager.RemoveListener(NetworkManager.NETWORK_MESSAGE + "OnSwitchServer", OnSwitchServer);

			switch (RoomXtHandler.roomJoinType)
			{
				case RoomJoinType.Den:
					DenXtHandler.RequestJoinDen(RoomXtHandler.joinRoomName, RoomXtHandler.RT_PARAM_GET_SHARD_FROM_DEN, false, false);
					break;
				case RoomJoinType.Hideout:
					DenXtHandler.RequestJoinPackHideout();
					break;
				default:
					string[] retrievedRoomName = RoomXtHandler.joinRoomName.Split(new char[] { '@' });
					string resolveShardOnServer = retrievedRoomName[0];
					RoomXtHandler.RequestJoinRoom(resolveShardOnServer, true);
					break;
			}

			RoomXtHandler.joinRoomName = string.Empty;
			RoomXtHandler.roomJoinType = RoomJoinType.None;
		}
	}
}
