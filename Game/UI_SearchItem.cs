/*
 * Wraps mixed catalog and inventory objects into uniform SearchItem records, then filters them by
 * a name query and a sort tag. GetSearchItemList forwards to SetupSearchItemList, which can
 * reverse the input and calls GetNewSearchItem once per element. GetNewSearchItem sorts each
 * object into a slot by its runtime type, fills a lowercase localized searchName and sortTags, and
 * records whether the item is equipped. UpdateSearchItems later runs FoundSearchItem on entries
 * that are for sale or meant for the item editor, rewriting their searched and isEquipped flags in
 * place. Equip state is read from the UI_AvatarViewer and DenItemManager singletons, so it
 * reflects whatever is spawned when the call runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class UI_SearchItem
{
    /// <summary>
    /// GetNewSearchItem sets at most one of jagInfo, hotSpotItemInfo, purchasableItemInfo,
    /// purchasableDef, accountListItem and tradeItem, through an else-if chain. imageDef,
    /// minigameDef, ebookDef and itemEditorDef are checked on their own and can be set alongside
    /// that slot.
    /// </summary>
    public class SearchItem
    {
        public TradeItem tradeItem;

        public JagInfo jagInfo;
        public PurchasedItemInfo purchasableItemInfo;

        public EBookDef ebookDef;
        public UI_Window_ItemEditor.ItemEditorDef itemEditorDef;
        public AccountListItem accountListItem;
        public PurchasableDef purchasableDef;

        public HotspotItemInfo hotSpotItemInfo;
        public ImageDef imageDef;
        public MiniGameDef minigameDef;

        /// <summary>
        /// GetNewSearchItem sets this true. FoundSearchItem overwrites it with the match result for
        /// named def types. Image, minigame and ebook entries, and entries with no recognised def,
        /// leave it untouched.
        /// </summary>
        public bool searched = false;
        /// <summary>
        /// Set at creation by IsEquipped and recomputed on every FoundSearchItem call.
        /// </summary>
        public bool isEquipped = false;
        /// <summary>
        /// Filled for purchased item infos whose def has the expected type, and for every
        /// purchasableDef entry. It stays empty for all other entries.
        /// </summary>
        public string searchName = string.Empty;
        /// <summary>
        /// Assigned the def's own sortTags list, so the entry and the def share one list instance
        /// rather than a copy.
        /// </summary>
        public List<string> sortTags = new List<string>();
        public int orderIndex = -1;
    }

    /// <summary>
    /// The collection must itself be an ICollection&lt;JagInfo&gt;, or the cast in the loop throws.
    /// Elements are wrapped in enumeration order, and an empty collection returns a new empty list.
    /// </summary>
    public static List<UI_SearchItem.SearchItem> SetupSearchItemList<T>(ICollection<T> inInfos, bool inFlipList) where T : class
    {
        List<UI_SearchItem.SearchItem> temp = new List<UI_SearchItem.SearchItem>();
        if (inInfos.Count == 0)
        {
            return temp;
        }
        foreach (JagInfo info in (ICollection<JagInfo>)(object)inInfos)
        {
            SearchItem newItem = UI_SearchItem.GetNewSearchItem(info);
            temp.Add(newItem);
        }
        return temp;
    }

    /// <summary>
    /// A List&lt;T&gt; argument binds here rather than to the ICollection overload, because the
    /// identity conversion is the better match. When inFlipList is set, each element is wrapped in
    /// reverse order: [a, b, c] yields items for c, b, a.
    /// </summary>
    public static List<UI_SearchItem.SearchItem> SetupSearchItemList<T>(List<T> inInfos, bool inFlipList) where T : class
    {
        List<UI_SearchItem.SearchItem> temp = new List<UI_SearchItem.SearchItem>();
        if (inInfos.Count == 0)
        {
            return temp;
        }
        List<T> orderedInfos = new List<T>();
        if (inFlipList)
        {
            // The reversed copy leaves the caller's list untouched.
            for (int i = inInfos.Count - 1; i >= 0; i--)
            {
                orderedInfos.Add(inInfos[i]);
            }
        }
        else
        {
            // Without flipping, the caller's list is iterated directly, with no copy.
            orderedInfos = inInfos;
        }
        for (int i = 0; i < orderedInfos.Count; i++)
        {
            SearchItem newItem = UI_SearchItem.GetNewSearchItem(orderedInfos[i]);
            if (newItem != null)
            {
                temp.Add(newItem);
            }
        }
        return temp;
    }

    /// <summary>
    /// Every known type is tried with an as-cast up front, and the else-if chain below then picks
    /// one primary slot. Chain order breaks ties: an object matching several of these types lands
    /// only in the first one tested. The image, minigame, ebook and item-editor defs are applied
    /// afterwards on top of that slot. Last, the equip state is computed and searched is set true.
    /// </summary>
    public static SearchItem GetNewSearchItem<T>(T inInfo) where T : class
    {
        SearchItem newItem = new SearchItem();
        JagInfo inInfo2 = inInfo as JagInfo;
        PurchasedItemInfo purInfo = inInfo as PurchasedItemInfo;
        HotspotItemInfo jagHotInfo = inInfo as HotspotItemInfo;

        PurchasableDef purDef = inInfo as PurchasableDef;

        ImageDef imageDef = inInfo as ImageDef;
        MiniGameDef miniGameDef = inInfo as MiniGameDef;
        EBookDef eBookDef = inInfo as EBookDef;
        UI_Window_ItemEditor.ItemEditorDef itemEditorDef = inInfo as UI_Window_ItemEditor.ItemEditorDef;

        AccountListItem accountListItem = inInfo as AccountListItem;
        TradeItem tradeItem = inInfo as TradeItem;

        if (inInfo2 != null)
        {
            newItem.jagInfo = inInfo2;
        }
        else if (jagHotInfo != null)
        {
            newItem.hotSpotItemInfo = jagHotInfo;
        }
        else if (purInfo != null)
        {
            // The type checks inside this branch are independent ifs. If more than one matches,
            // the last matching block decides searchName and sortTags.
            newItem.purchasableItemInfo = purInfo;

            AvatarInfo avatarInfo = inInfo as AvatarInfo;
            if (avatarInfo != null)
            {
                AvatarDef avatarDef = avatarInfo.def as AvatarDef;
                if (avatarDef != null)
                {
                    string localizedString = LocalizationChartData.GetString(avatarDef.localizedNameID).ToLower();
                    // The avatar's own LocalizedName is prepended without lowercasing. For
                    // example, "Rex" plus a def string "wolf" gives "Rexwolf".
                    newItem.searchName = avatarInfo.LocalizedName + localizedString;
                }
            }
            DenRoomItemInfo roomInfo = inInfo as DenRoomItemInfo;
            if (roomInfo != null)
            {
                DenDef roomDef = roomInfo.def as DenDef;
                if (roomDef != null)
                {
                    string localizedString = LocalizationChartData.GetString(roomDef.localizedNameID).ToLower();
                    newItem.searchName = localizedString;
                }
            }

            DenAudioItemInfo denAudioInfo = inInfo as DenAudioItemInfo;
            if (denAudioInfo != null)
            {
                DenAudioDef denAudioDef = denAudioInfo.def as DenAudioDef;
                if (denAudioDef != null)
                {
                    string localizedString = LocalizationChartData.GetString(denAudioDef.localizedNameID).ToLower();
                    newItem.searchName = localizedString;
                }
            }

            ClothingInfo clothingInfo = inInfo as ClothingInfo;
            if (clothingInfo != null)
            {
                AvatarAccessoryDef accDef = clothingInfo.def as AvatarAccessoryDef;
                if (accDef != null)
                {
                    newItem.sortTags = accDef.sortTags;
                    string localizedString = LocalizationChartData.GetString(accDef.localizedNameID).ToLower();
                    newItem.searchName = localizedString;
                }
            }
            DenAccessoryInfo accInfo = inInfo as DenAccessoryInfo;
            if (accInfo != null)
            {
                DenAccessoryDef accDef = accInfo.def as DenAccessoryDef;
                if (accDef != null)
                {
                    newItem.sortTags = accDef.sortTags;
                    string localizedString = LocalizationChartData.GetString(accDef.localizedNameID).ToLower();
                    newItem.searchName = localizedString;
                }
            }
            DenAccessoryInfo denAccessoryInfo = inInfo as DenAccessoryInfo;
            if (denAccessoryInfo != null)
            {
                DenAccessoryDef accDef = denAccessoryInfo.def as DenAccessoryDef;
                if (accDef != null)
                {
                    newItem.sortTags = accDef.sortTags;
                    string localizedString = LocalizationChartData.GetString(accDef.localizedNameID).ToLower();
                    newItem.searchName = localizedString;
                }
            }
        }
        else if (purDef != null)
        {
            // Any def gets a searchName from its localizedNameID. Only the two accessory def types
            // also contribute sortTags.
            newItem.purchasableDef = purDef;
            string localizedString = LocalizationChartData.GetString(purDef.localizedNameID).ToLower();
            newItem.searchName = localizedString;

            AvatarAccessoryDef accDef = inInfo as AvatarAccessoryDef;
            if (accDef != null)
            {
                newItem.sortTags = accDef.sortTags;
            }
            DenAccessoryDef accDef2 = inInfo as DenAccessoryDef;
            if (accDef2 != null)
            {
                newItem.sortTags = accDef2.sortTags;
            }
        }
        else if (accountListItem != null)
        {
            newItem.accountListItem = accountListItem;
        }
        else if (tradeItem != null)
        {
            newItem.tradeItem = tradeItem;
        }
        else
        {
            newItem.purchasableItemInfo = purInfo;
        }
        // These four are checked no matter which primary slot was chosen above, so one object can
        // carry both references.
        if (imageDef != null)
        {
            newItem.imageDef = imageDef;
        }
        if (miniGameDef != null)
        {
            newItem.minigameDef = miniGameDef;
        }
        if (eBookDef != null)
        {
            newItem.ebookDef = eBookDef;
        }
        if (itemEditorDef != null)
        {
            newItem.itemEditorDef = itemEditorDef;
        }
        // This snapshot reflects the viewer and den at creation time only. FoundSearchItem
        // refreshes it when a search runs.
        newItem.isEquipped = UI_SearchItem.IsEquipped(newItem);
        newItem.searched = true;
        return newItem;
    }

    /// <summary>
    /// Forwards to the List overload of SetupSearchItemList, so the flip behaviour applies.
    /// </summary>
    public static List<UI_SearchItem.SearchItem> GetSearchItemList<T>(List<T> inInfos, bool inFlipList) where T : class
    {
        List<UI_SearchItem.SearchItem> list = new List<UI_SearchItem.SearchItem>();
        list = UI_SearchItem.SetupSearchItemList(inInfos, inFlipList);
        return list;
    }
    /// <summary>
    /// Forwards to the ICollection overload, so the JagInfo cast rule applies.
    /// </summary>
    public static List<UI_SearchItem.SearchItem> GetSearchItemList<T>(ICollection<T> inInfos, bool inFlipList) where T : class
    {
        List<UI_SearchItem.SearchItem> list = new List<UI_SearchItem.SearchItem>();
        list = UI_SearchItem.SetupSearchItemList(inInfos, inFlipList);
        return list;
    }

    /// <summary>
    /// Re-runs the filter in place and returns the same list instance. Entries with no
    /// purchasableItemInfo, purchasableDef or itemEditorDef are skipped, and their flags keep
    /// whatever values they had before.
    /// </summary>
    public static List<UI_SearchItem.SearchItem> UpdateSearchItems(List<UI_SearchItem.SearchItem> inSearchItems, string inName, string inSortName)
    {
        int foundButtoncount = 0;
        for (int i = 0; i < inSearchItems.Count; i++)
        {
            // Only consider items that are up for sale (i.e have a PurchasableItemInfo or Purchasable Def reference) or are intended for the Item Editor.
            if (inSearchItems[i].purchasableItemInfo == null && inSearchItems[i].purchasableDef == null && inSearchItems[i].itemEditorDef == null)
            {
                continue;
            }

            // iterate through all items and check to see if found name is in title, and if found name is within the sortName filter as well. Also, check to see if equipped to record "+" icon. 
            bool foundButton = UI_SearchItem.FoundSearchItem(inSearchItems[i], inName, inSortName);
            if (foundButton)
            {
                foundButtoncount++;
            }
        }
        return inSearchItems;
    }

    /// <summary>
    /// Decides from the runtime type of purchasableItemInfo whether the item is in use. Clothing
    /// counts if it is attached to the spawned player or the pet mesh. An avatar or pet counts if
    /// its invId equals the viewer's spawned one. A den accessory counts if it is placed in the den
    /// or set as wallpaper or flooring. Each check is guarded by !isEquipped, so the first hit ends
    /// further matching. The result is false when purchasableItemInfo is null or no relevant
    /// singleton exists.
    /// </summary>
    private static bool IsEquipped(UI_SearchItem.SearchItem inSearchItem)
    {
        bool isEquipped = false;
        ClothingInfo cInfo = inSearchItem.purchasableItemInfo as ClothingInfo;
        DenAccessoryInfo dInfo = inSearchItem.purchasableItemInfo as DenAccessoryInfo;
        DenAudioItemInfo daInfo = inSearchItem.purchasableItemInfo as DenAudioItemInfo;
        PetInfo petInfo = inSearchItem.purchasableItemInfo as PetInfo;
        AvatarInfo avaInfo = inSearchItem.purchasableItemInfo as AvatarInfo;

        UI_AvatarViewer aViewer = UI_AvatarViewer.instance;
        if (aViewer != null)
        {
            if (cInfo != null)
            {
                // The player is checked first and the pet mesh only if the player has nothing
                // attached, so the item counts as equipped if it is on either one.
                if (!isEquipped && aViewer.spawnedPlayer != null)
                {
                    isEquipped = (aViewer.spawnedPlayer.GetAttachedAccessoryWithInfo(cInfo) != null);
                }
                if (!isEquipped && aViewer.spawnedPetMesh != null)
                {
                    isEquipped = aViewer.spawnedPetMesh.GetAttachedAccessoryWithInfo(cInfo) != null;
                }
            }
            if (avaInfo != null)
            {
                if (!isEquipped && aViewer.spawnedAvatar != null && aViewer.spawnedAvatar.info != null)
                {
                    // Matching is by invId equality, not by object reference.
                    isEquipped = (avaInfo.invId == aViewer.spawnedAvatar.info.invId);
                }
            }
            if (petInfo != null)
            {
                if (!isEquipped && aViewer.spawnedPetAvatar != null && aViewer.spawnedPetAvatar.info != null)
                {
                    isEquipped = (petInfo.invId == aViewer.spawnedPetAvatar.info.invId);
                }
            }
        }

        DenItemManager denIM = DenItemManager.instance;
        if (denIM != null && denIM.denItems != null)
        {
            if (dInfo != null)
            {
                if (!isEquipped && denIM.denItems != null)
                {
                    // Linear scan of the placed den items. Null items and items without accessory
                    // info are skipped, and the scan stops at the first invId match.
                    for (int i = 0; i < denIM.denItems.Count; i++)
                    {
                        DenItem denItem = denIM.denItems[i];
                        if (denItem == null || denItem.denAccessoryInfo == null)
                        {
                            continue;
                        }
                        if (denItem.denAccessoryInfo.invId == dInfo.invId)
                        {
                            isEquipped = true;
                            break;
                        }
                    }
                    // Wallpaper and flooring are held apart from denItems, so they are compared
                    // separately.
                    if (!isEquipped && denIM.wallPaper != null && dInfo.invId == denIM.wallPaper.invId)
                    {
                        isEquipped = true;
                    }
                    if (!isEquipped && denIM.flooring != null && dInfo.invId == denIM.flooring.invId)
                    {
                        isEquipped = true;
                    }
                }

                if (!isEquipped && petInfo != null && denIM.activePets != null)
                {
                    for (int i = 0; i < denIM.activePets.Count; i++)
                    {
                        Actor_Pet activePetItem = denIM.activePets[i];
                        if (activePetItem != null && activePetItem.info != null && activePetItem.info.invId == petInfo.invId)
                        {
                            isEquipped = true;
                            break;
                        }
                    }
                }

                if (!isEquipped && daInfo != null && denIM.denAudioItemInfo != null && daInfo.invId == denIM.denAudioItemInfo.invId)
                {
                    isEquipped = true;
                }
            }
        }
        return isEquipped;
    }

    /// <summary>
    /// Returns whether the entry matches inName through CoreSharedUtils.CaseInsensitiveContains.
    /// Clothing and den accessories must also list inSortName in their def's sortTags. As side
    /// effects, it stores the result in searched and refreshes isEquipped. The def comes from
    /// purchasableItemInfo when its type is known, and otherwise from purchasableDef.
    /// </summary>
    public static bool FoundSearchItem(UI_SearchItem.SearchItem inSearchItem, string inName, string inSortName)
    {
        ActorInfo gameInfo = inSearchItem.purchasableItemInfo as ActorInfo;
        AvatarInfo avatarInfo = inSearchItem.purchasableItemInfo as AvatarInfo;
        PetInfo petInfo = inSearchItem.purchasableItemInfo as PetInfo;
        DenRoomItemInfo roomInfo = inSearchItem.purchasableItemInfo as DenRoomItemInfo;

        ClothingInfo clothingInfo = inSearchItem.purchasableItemInfo as ClothingInfo;
        DenAccessoryInfo dAccessoryInfo = inSearchItem.purchasableItemInfo as DenAccessoryInfo;
        DenAudioItemInfo dAudioInfo = inSearchItem.purchasableItemInfo as DenAudioItemInfo;
        HotspotItemInfo hInfo = inSearchItem.purchasableItemInfo as HotspotItemInfo;

        AvatarDef avatarDef = null;
        DenDef denDef = null;
        AvatarAccessoryDef accDef = null;
        DenAccessoryDef dAccessoryDef = null;
        DenAudioDef dAudioDef = null;

        ImageDef imageDef = inSearchItem.imageDef;
        MiniGameDef miniGameDef = inSearchItem.minigameDef;
        EBookDef eBookDef = inSearchItem.ebookDef;
        UI_Window_ItemEditor.ItemEditorDef itemEditorDef = inSearchItem.itemEditorDef;

        // Recomputed on every search, so equip changes made since GetNewSearchItem are picked up.
        inSearchItem.isEquipped = UI_SearchItem.IsEquipped(inSearchItem);

        // Only the first matching info type supplies a def, in this order. A hotspot info goes
        // down the den accessory path, but only when its def is a DenAccessoryDef.
        if (avatarInfo != null)
        {
            avatarDef = (avatarInfo.def as AvatarDef);
        }
        else if (petInfo != null)
        {
            avatarDef = (petInfo.def as AvatarDef);
        }
        else if (roomInfo != null)
        {
            denDef = (roomInfo.def as DenDef);
        }
        else if (clothingInfo != null)
        {
            accDef = (clothingInfo.def as AvatarAccessoryDef);
        }
        else if (dAccessoryInfo != null)
        {
            dAccessoryDef = (dAccessoryInfo.def as DenAccessoryDef);
        }
        else if (hInfo != null)
        {
            dAccessoryDef = (hInfo.def as DenAccessoryDef);
        }
        else if (dAudioInfo != null)
        {
            dAudioDef = (dAudioInfo.def as DenAudioDef);
        }
        else if (inSearchItem.purchasableDef != null)
        {
            // A purchasableDef is tried against every def type. If several casts succeed, the
            // chain below prefers avatar, then den, then clothing, then den accessory, then audio.
            accDef = (inSearchItem.purchasableDef as AvatarAccessoryDef);
            dAccessoryDef = (inSearchItem.purchasableDef as DenAccessoryDef);
            dAudioDef = (inSearchItem.purchasableDef as DenAudioDef);
            denDef = (inSearchItem.purchasableDef as DenDef);
            avatarDef = (inSearchItem.purchasableDef as AvatarDef);
        }

        if (avatarDef != null)
        {
            string localizedName = LocalizationChartData.GetString(avatarDef.localizedNameID);
            // Avatars and pets match on either the ActorInfo's LocalizedName or the def's
            // localized string. gameInfo is null on the purchasableDef path, so only the def
            // string is tested there.
            inSearchItem.searched = ((gameInfo != null && CoreSharedUtils.CaseInsensitiveContains(gameInfo.LocalizedName, inName)) || CoreSharedUtils.CaseInsensitiveContains(localizedName, inName));
            if (inSearchItem.searched)
            {
                return true;
            }
        }
        else if (denDef != null)
        {
            string localizedName = LocalizationChartData.GetString(denDef.localizedNameID);
            inSearchItem.searched = CoreSharedUtils.CaseInsensitiveContains(localizedName, inName);
            if (inSearchItem.searched)
            {
                return true;
            }
        }
        else if (accDef != null)
        {
            string localizedName = LocalizationChartData.GetString(accDef.localizedNameID);
            // Clothing needs both a name hit and an exact tag. List<string>.Contains uses ordinal
            // equality, so inSortName "Head" does not match a stored tag "head".
            inSearchItem.searched = (CoreSharedUtils.CaseInsensitiveContains(localizedName, inName) && accDef.sortTags.Contains(inSortName));
            if (inSearchItem.searched)
            {
                return true;
            }
        }
        else if (dAccessoryDef != null)
        {
            string localizedName = LocalizationChartData.GetString(dAccessoryDef.localizedNameID);
            inSearchItem.searched = (CoreSharedUtils.CaseInsensitiveContains(localizedName, inName) && dAccessoryDef.sortTags.Contains(inSortName));
            if (inSearchItem.searched)
            {
                return true;
            }
        }
        else if (dAudioDef != null)
        {
            string localizedName = LocalizationChartData.GetString(dAudioDef.localizedNameID);
            inSearchItem.searched = CoreSharedUtils.CaseInsensitiveContains(localizedName, inName);
            if (inSearchItem.searched)
            {
                return true;
            }
        }
        else
        {
            // Reached when no typed def was found. The first three checks return true without
            // writing searched.
            if (imageDef != null)
            {
                return true; // we don't have a 'name' for these, so there is no need to extract one to search by it
            }
            if (miniGameDef != null)
            {
                return true;  // we don't have a 'name' for these, so there is no need to extract one to search by it
            }
            if (eBookDef != null)
            {
                return true; // we don't have a 'name' for these, so there is no need to extract one to search by it
            }
            if (itemEditorDef != null)
            {
                // Item editor entries are matched on their defName, not on a localized string.
                string inString = itemEditorDef.defName;
                inSearchItem.searched = CoreSharedUtils.CaseInsensitiveContains(inString, inName);
                if (inSearchItem.searched)
                {
                    return true;
                }
            }
        }
        // No match. searched is already false for typed entries, or unchanged when no def was
        // found.
        return false;
    }
}
