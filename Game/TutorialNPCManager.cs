/*
 * Spawns the tutorial's five welcoming NPCs and gives each a fixed look and reaction. MakeNPCs
 * requests five avatars at set spots and keeps them in a list whose order fixes each NPC's role.
 * Each spawn callback raises a counter; once all five report in, the NPCs are renamed, their name
 * bars hidden, and accessories attached one after another. The greeting, animation and reaction
 * methods then use list slots 0 to 4 directly. TutorialManager calls these at bridge crossing,
 * after customization and after the currency check. MakeNPCs must run before any of them, because
 * until then _npcs is null.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class TutorialNPCManager : ManagedBehaviour
{
    /// <summary>
    /// Filled in MakeNPCs; slot order is the role order (0 shy, 1 emote, 2 confident, 3 focused, 4
    /// idler) that every reaction method relies on.
    /// </summary>
    private List<ActorBase> _npcs   = null;
    /// <summary>
    /// Number of spawn callbacks to wait for; it matches the five CreateAvatarNow calls in
    /// MakeNPCs.
    /// </summary>
    private const int NPCNUM        = 5;
    
    /// <summary>
    /// Counts spawn callbacks; it is never reset.
    /// </summary>
    private int _npcSpawnCount      = 0;
    
    #region NPCs

    public void MakeNPCs()
    {
        // A fresh list each call, so the slots line up with the order of the calls below.
        _npcs = new List<ActorBase>();

        //welcomers
        //"1" = Bulk
        //"2" = Skinny
        //"2032" = Skinny, Wide Eyed (face)
        //"2034" = Skinny, Open Mouthed (face)
        //"23426" = Skinny (alt dance)

        string avatarbody = "2";
        // Names are random on each run; the chat bubbles show them through userInfo.
        string randomName = AvatarNameUtils.GenerateRandomName();
        AvatarInfo npc = AvatarInfo.CreateNPC(randomName, avatarbody);

        // All five use the same avatar def and differ only in body, position and yaw; this one
        // faces 160 degrees, the rest 180.
        _npcs.Add(AvatarManager.CreateAvatarNow("26605", npc, new Vector3(-6.00f, 0.06f, -1.87f), Quaternion.Euler(0.0f, 160.0f, 0.0f), OnNPCSpawned));


        avatarbody = "2034";
        randomName = AvatarNameUtils.GenerateRandomName();
        npc = AvatarInfo.CreateNPC(randomName, avatarbody);

        _npcs.Add(AvatarManager.CreateAvatarNow("26605", npc, new Vector3(-2.46f, 0.06f, -0.67f), Quaternion.Euler(0.0f, 180.0f, 0.0f), OnNPCSpawned));


        avatarbody = "2032";
        randomName = AvatarNameUtils.GenerateRandomName();
        npc = AvatarInfo.CreateNPC(randomName, avatarbody);

        _npcs.Add(AvatarManager.CreateAvatarNow("26605", npc, new Vector3(-0.86f, 0.06f, -1.09f), Quaternion.Euler(0.0f, 180.0f, 0.0f), OnNPCSpawned));


        avatarbody = "2";
        randomName = AvatarNameUtils.GenerateRandomName();
        npc = AvatarInfo.CreateNPC(randomName, avatarbody);

        _npcs.Add(AvatarManager.CreateAvatarNow("26605", npc, new Vector3(1.57f, 0.06f, -0.47f), Quaternion.Euler(0.0f, 180.0f, 0.0f), OnNPCSpawned));


        avatarbody = "2034";
        randomName = AvatarNameUtils.GenerateRandomName();
        npc = AvatarInfo.CreateNPC(randomName, avatarbody);

        _npcs.Add(AvatarManager.CreateAvatarNow("26605", npc, new Vector3(3.57f, 0.06f, -1.87f), Quaternion.Euler(0.0f, 180.0f, 0.0f), OnNPCSpawned));
    }
    /// <summary>
    /// Spawn callbacks can come in any order, so only the count is tracked; the fifth callback
    /// starts the setup.
    /// </summary>
    private void OnNPCSpawned(ActorInfo inInfo)
    {
        _npcSpawnCount++;
        if (_npcSpawnCount >= NPCNUM)
            OnNPCsFinishedSpawning();
    }

    /// <summary>
    /// Runs only once the count reaches five.
    /// </summary>
    private void OnNPCsFinishedSpawning()
    {
        // Renaming and hiding name bars both walk the whole list.
        NameNPCGameObjects();

        HideNameBars();
        // Equipping runs as a coroutine, so setup returns before any accessory is attached.
        StartCoroutine(EquipNPCs());
    }

    /// <summary>
    /// Each accessory is awaited before the next starts, so attachments to one NPC never overlap.
    /// NPC 1 gets five, NPCs 0, 2 and 3 get three, and NPC 4 gets two.
    /// </summary>
    private IEnumerator EquipNPCs()
    {
        //Shy Character
        yield return StartCoroutine(GiveAccessory(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID("18127"), _npcs[0]));
        yield return StartCoroutine(GiveAccessory(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID("17891"), _npcs[0]));
        yield return StartCoroutine(GiveAccessory(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID("17086"), _npcs[0]));

        //Emote Character
        yield return StartCoroutine(GiveAccessory(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID("17141"), _npcs[1]));
        yield return StartCoroutine(GiveAccessory(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID("18871"), _npcs[1]));
        yield return StartCoroutine(GiveAccessory(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID("1584"), _npcs[1]));
        yield return StartCoroutine(GiveAccessory(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID("18877"), _npcs[1]));
        yield return StartCoroutine(GiveAccessory(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID("18873"), _npcs[1]));

        //Confident Character
        yield return StartCoroutine(GiveAccessory(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID("17126"), _npcs[2]));
        yield return StartCoroutine(GiveAccessory(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID("1605"), _npcs[2]));
        yield return StartCoroutine(GiveAccessory(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID("17143"), _npcs[2]));

        //Focused Character
        yield return StartCoroutine(GiveAccessory(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID("17133"), _npcs[3]));
        yield return StartCoroutine(GiveAccessory(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID("1607"), _npcs[3]));
        yield return StartCoroutine(GiveAccessory(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID("17128"), _npcs[3]));

        //Idler Character
        yield return StartCoroutine(GiveAccessory(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID("17131"), _npcs[4]));
        yield return StartCoroutine(GiveAccessory(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID("1597"), _npcs[4]));

        //update the avatar look to insta-refresh once again after all that has been attached
        for (int i = 0; i < _npcs.Count; i++)
        {
            // A final refresh on every NPC after all attachments, so each mesh shows everything
            // attached.
            _npcs[i].Mesh.UpdateAttachedAccessoriesForCurrentMesh();
        }
    }

    /// <summary>
    /// Builds a one-off ClothingInfo from the first color set of the accessory def. The def needs
    /// at least one set with four entries, or the reads below throw.
    /// </summary>
    private IEnumerator GiveAccessory(AvatarAccessoryDef inAccDef, ActorBase inActor)
    {
        ClothingInfo dummyInfo = new ClothingInfo();
        dummyInfo.def = inAccDef;
        // Always 0, so every NPC gets the first color set.
        int rndColorIndex = 0;
        dummyInfo.color1DefID = inAccDef.colorDefIDs[rndColorIndex][0];
        dummyInfo.color2DefID = inAccDef.colorDefIDs[rndColorIndex][1];
        dummyInfo.color3DefID = inAccDef.colorDefIDs[rndColorIndex][2];
        dummyInfo.color4DefID = inAccDef.colorDefIDs[rndColorIndex][3];

        // The attach runs on GCR.instance rather than on this component; this coroutine waits
        // until it finishes.
        yield return GCR.instance.StartCoroutine(inActor.Mesh.AttachAccessoryWithInfo(dummyInfo, null, false));
    }

    private void HideNameBars()
    {
        for (int i = 0; i < _npcs.Count; i++)
            _npcs[i].ActorUI.DisableNameBar();
    }

    private void NameNPCGameObjects()
    {
        // NPCs are named by list index, e.g. "NPC 0" for the shy one.
        for (int i = 0; i < _npcs.Count; i++)
            _npcs[i].gameObject.name = "NPC " + i;
    }

    /// <summary>
    /// Called from OnPlayerCrossedBridge; each NPC shows either a chat bubble with its random name
    /// or an emote.
    /// </summary>
    public void DoGreeting()
    {
        //Shy Character
        _npcs[0].ActorUI.ShowChatBubble(LocalizationChartData.GetString("18734"), _npcs[0].userInfo.GetUserName());
        //Emote Character
        _npcs[1].ActorUI.ShowEmote(ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID("1558"));
        //Confident CHaracter
        _npcs[2].ActorUI.ShowEmote(ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID("1556"));
        //Focused Character
        _npcs[3].ActorUI.ShowChatBubble(LocalizationChartData.GetString("18731"), _npcs[3].userInfo.GetUserName());
        //Idler Character
        _npcs[4].ActorUI.ShowEmote(ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID("1555"));

    }

    /// <summary>
    /// Emote and confident NPCs play the same action; the others each play their own.
    /// </summary>
    public void DoAnimations()
    {
        //Shy
        _npcs[0].PlayAnim(ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID("18720").animationName);
        //Emote
        _npcs[1].PlayAnim(ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID("1858").animationName);
        //Confident
        _npcs[2].PlayAnim(ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID("1858").animationName);
        //Focused
        _npcs[3].PlayAnim(ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID("1856").animationName);
        //Idle
        _npcs[4].PlayAnim(ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID("1857").animationName);
    }

    /// <summary>
    /// Runs after the player leaves the customizer, between the two one-second waits in
    /// DoRespondToCustomization.
    /// </summary>
    public void DoCustomizationReaction()
    {
        //Shy Character
        _npcs[0].ActorUI.ShowChatBubble(LocalizationChartData.GetString("19709"), _npcs[0].userInfo.GetUserName());
        //Emote Character
        _npcs[1].ActorUI.ShowChatBubble(LocalizationChartData.GetString("19713"), _npcs[1].userInfo.GetUserName());
        //Confident CHaracter
        _npcs[2].ActorUI.ShowEmote(ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID("1556"));
        //Focused Character
        _npcs[3].ActorUI.ShowChatBubble(LocalizationChartData.GetString("19711"), _npcs[3].userInfo.GetUserName());
        //Idler Character
        _npcs[4].ActorUI.ShowEmote(ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID("1558"));
    }

    /// <summary>
    /// Runs at the same moment as the closing dialogue starts, after the player checks currency.
    /// </summary>
    public void DoCurrencyReaction()
    {
        //Shy Character
        _npcs[0].ActorUI.ShowChatBubble(LocalizationChartData.GetString("19712"), _npcs[0].userInfo.GetUserName());
        //Emote Character
        _npcs[1].ActorUI.ShowChatBubble(LocalizationChartData.GetString("19711"), _npcs[1].userInfo.GetUserName());
        //Confident CHaracter
        _npcs[2].ActorUI.ShowEmote(ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID("1552"));
        //Focused Character
        _npcs[3].ActorUI.ShowChatBubble(LocalizationChartData.GetString("18729"), _npcs[3].userInfo.GetUserName());
        //Idler Character
        _npcs[4].ActorUI.ShowEmote(ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID("1555"));
    }
    #endregion
}
