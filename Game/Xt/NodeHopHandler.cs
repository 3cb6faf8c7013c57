/*
 * Moves the client to another server when told to drain. It reads the new address, fades to the
 * loading screen, switches servers, and loads level "1446" once the switch is reported.
 */
using UnityEngine;

namespace Xt
{
    internal static class NodeHopHandler
    {
        private static void OnSwitchServer(Message inMessage)
        {
            // The listener removes itself first, so it fires only for the first switch after a
            // drain.
            CoreMessageManager.RemoveListener("Network.OnSwitchServer", OnSwitchServer);
            GCR.instance.StartCoroutine(SingletonManagerBase<RoomManager>.instance.LoadLevel("1446"));
        }

        public static void HandleNodeHopDrainGo(string[] inData)
        {
            int offset = 2;
            // Adding to local variable instead of passing ref for the sake of anonymous type
            string newServerIP = inData[offset++];

            CoreMessageManager.AddListener("Network.OnSwitchServer", OnSwitchServer);
            CoreLoadingManager.FadeToLoadScreen(delegate
                                                {
                                                    NetworkManager.SwitchServer(newServerIP);
                                                });
        }
    }
}
