using UnityEngine;

namespace Xt
{
    internal static class NodeHopHandler
    {
        private static void OnSwitchServer(Message inMessage)
        {
            CoreMessageManager.RemoveListener("Network.OnSwitchServer", OnSwitchServer);
            GCR.instance.StartCoroutine(SingletonManagerBase<RoomManager>.instance.LoadLevel("1446"));
        }

        public static void HandleNodeHopDrainGo(string[] inData)
        {
            int num = 2;
            // Adding to local variable instead of passing ref for the sake of anonymous type
            string text = inData[num++];

            CoreMessageManager.AddListener("Network.OnSwitchServer", OnSwitchServer);
            CoreLoadingManager.FadeToLoadScreen(delegate
                                                {
                                                    NetworkManager.SwitchServer(text);
                                                });
        }
    }
}
