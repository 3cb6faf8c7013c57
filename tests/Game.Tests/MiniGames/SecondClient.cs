using System.Collections.Generic;
using System.Net.Http;
using Game.Tests.Network;
using GameServerStandIn;
using SmartFoxClientAPI;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// A second player on a bare socket client of his own, logged in to the server stand-in as a
	/// player logs in (the web login's token, then the game zone); the server's messages to him
	/// are kept in Got.
	/// </summary>
	internal sealed class SecondClient
	{
		readonly SmartFoxClient _client = new SmartFoxClient();
		internal readonly List<string[]> Got = new List<string[]>();

		internal SecondClient(GameServer inServer, string inName, string inPassword)
		{
			string body;
			using (HttpClient http = new HttpClient())
			{
				FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string> { { "screen_name", inName }, { "password", inPassword } });
				body = http.PostAsync(inServer.WebApiUrl + "login", form).Result.Content.ReadAsStringAsync().Result;
			}
			bool loggedIn = false;
			_client.OnConnection += (ok, error) => _client.Login("game", inName, (string)LitJson.JsonMapper.ToObject(body)["game_auth_token"], 0);
			_client.OnExtensionResponse += (data, type) =>
			{
				if (type == SmartFoxClient.XtMsgType.Json) loggedIn = true;
				else Got.Add((string[])data);
			};
			_client.Connect(inServer.Host, inServer.Port);
			Assert.True(ServerStandIn.RunUntil(() => { _client.ProcessEventQueue(); return loggedIn; }));
		}

		internal void ProcessEventQueue()
		{
			_client.ProcessEventQueue();
		}

		internal void Send(string inCmd, params string[] inParams)
		{
			_client.SendXtMessage(inCmd, inParams, -1);
		}

		/// <summary>Says something in his room, as the client's room chat sends it.</summary>
		internal void Say(string inText)
		{
			_client.SendPublicMessage(inText, -1);
		}

		internal void Disconnect()
		{
			_client.Disconnect();
		}
	}
}
