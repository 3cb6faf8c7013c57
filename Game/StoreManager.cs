/*
 * Answers store questions from chart data and builds the 3D previews shown on store tables. Static
 * helpers resolve a store def ID through its accessory lists to a currency skin, an item category
 * and the item IDs currently on sale, filtered by calendar and buyability. The singleton instance
 * listens for "NewDay" between MStart and MOnDestroy and, while a 2D or 3D store manager is set,
 * may reset the core and then queues a popup whose button reloads the current level.
 * SpawnStoreItem loads a model, instantiates it far below the scene, takes collider bounds from
 * it, applies table offsets and parents it under a StoreAccessory, starting SpawnAttachments on
 * the way. The remaining statics build item info objects, colour status and price labels, and
 * route a purchase either to a currency exchange request or to item granting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Singleton through SingletonManagerBase; NewDay reaches the live manager through the static
/// StoreManager.instance it provides.
/// </summary>
public class StoreManager : SingletonManagerBase<StoreManager>
{
    public enum EStatus : int
    {
        NONE        = 0,
        NOTAVAILABLE,
        NEW,
        DAYSREMAINING,
        LASTDAY
    };

    /// <summary>
    /// Item category of a store. GetStoreType produces it from the store's first listed item, and
    /// GetStoreAccessories uses it to pick which chart table to query. NONE is 0, so a
    /// default-initialised value means no category.
    /// </summary>
    public enum EStoreType : int
    {
        NONE        = 0,
        DENACCESSORY,
        AVATARACCESSORY,
        DEN,
        PET,
        AVATAR,
        CURRENCYEXCHANGE,
        DENMUSIC,
        TRAVELINGSALESMAN,
        PETACCESSORY,
        PACKSTATUS,
    }

    /// <summary>
    /// Pairs a scene StoreAccessory with the def it displays. purchasableDef is hidden in the
    /// Inspector and read at runtime, and SpawnStoreItem chooses its spawn branch from that def's
    /// runtime type.
    /// </summary>
    [Serializable]
    public class StoreAccessoryInfo
    {
        public StoreAccessory accessory;
        [HideInInspector] public PurchasableDef purchasableDef;
    }

    /// <summary>
    /// NewDay acts only while this is true, so days that roll over outside a store do nothing here.
    /// </summary>
    public bool isStore { get { return storeManager2D != null || storeManager3D != null; } }
    public StoreManager2D storeManager2D { get; set; }
    public StoreManager3D storeManager3D { get; set; }
    
    #region StartUp/Shutdown
    public override void MStart()
    {
        base.MStart();

        // Registered here and removed in MOnDestroy with the same delegate, so a destroyed manager
        // stops receiving day changes.
        CoreMessageManager.AddListener("NewDay", NewDay);
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();

        CoreMessageManager.RemoveListener("NewDay", NewDay);
    }

    #endregion
    #region Event Callbacks
    private void NewDay(Message inMessage)
    {
        // Checks the static instance rather than this object, so the work runs only against the
        // live singleton and only while a store view is attached.
        if (StoreManager.instance != null && StoreManager.instance.isStore)
        {
            // When this chart flag is off, the day-gap check is skipped and the popup below is
            // still queued.
            bool bClearCache = GlobalChartData.GetBoolWithDefID("29290", false);
            if (bClearCache)
            {
                // The cast to int truncates toward zero and Abs drops the sign. A difference of
                // 3.5 days becomes 3, which is above 2 and resets the core. A difference of 2.9
                // days becomes 2 and does not.
                TimeSpan timeSpan = -SharedUtils.diffTime;
                if (Mathf.Abs((int)timeSpan.TotalDays) > 2)
                {
                    Dbg.Report("Store update day change: " + Mathf.Abs((int)timeSpan.TotalDays).ToString());
                    CoreSharedUtils.CoreReset();
                }
            }
            
            // Both texts come from localization; QueuePopupOK takes the message first and the
            // button label second. The popup is queued whether or not the reset above ran.
            string buttonMessage = LocalizationChartData.GetString("21549");
            string serverMessage = LocalizationChartData.GetString("21550");
            AJPWWindowManager.QueuePopupOK(serverMessage, buttonMessage, ReloadLevel, null);
        }
    }

    /// <summary>
    /// Popup callback. The pressed button name is ignored, and the current level def is loaded
    /// again with false as the second argument.
    /// </summary>
    private void ReloadLevel(string inButton)
    {
        GCR.instance.StartCoroutine(RoomManager.instance.ActuallyLoadLevel(RoomManager.instance.CurrentLevelDef, false));
    }
    #endregion
    #region Store Helpers
    /// <summary>
    /// Only the first entry of storeAccessoryRef and index 1 of its accessory list are examined,
    /// because index 0 of an accessory list is skipped elsewhere as invalid. The result falls back
    /// to GEM when the store or list is missing, the list has fewer than two entries, or the ID
    /// resolves in no table.
    /// </summary>
    public static UI_Shop.EStoreSkin GetStoreSkin(string inStoreDefID)
    {
        StoreDef def = StoreChartData.GetDefWithDefID(inStoreDefID);
        // Default when nothing below matches. Only Sapphires changes the skin at the end.
        CurrencyType currencyType = CurrencyType.Gems;

        if (def != null && def.storeAccessoryRef.Count > 0)
        {
            StoreAccessoriesDef accDef = StoreAccessoriesChartData.GetDefWithDefID(def.storeAccessoryRef[0]);
            // Needs at least two entries, because index 0 is not treated as an item. For a list
            // ["", "123"] the ID "123" is probed.
            if (accDef != null && accDef.accessories.Count > 1)
            {
                AvatarAccessoryDef avAccDef             = null;
                DenAccessoryDef denAccDef               = null;
                DenDef denDef                           = null;
                AvatarDef avDef                         = null;
                AvatarDef petDef                        = null;
                CurrencyExchangeDef currencyExchangeDef = null;
                DenAudioDef denMusicDef                 = null;
                PackStatusDef packStatusDef             = null;

                string firstRef = accDef.accessories[1];

                // The same ID is looked up in every table, with false as the second argument to
                // each lookup. The chain below takes the first table that knows the ID. Unlike
                // GetStoreType, the pet accessory table is not queried here.
                avAccDef            = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(firstRef, false);
                denAccDef           = DenAccessoryChartData.GetDefWithDefID(firstRef, false);
                denDef              = DenChartData.GetDefWithDefID(firstRef, false);
                avDef               = AvatarChartData.GetDefWithDefID(firstRef, false);
                petDef              = PetChartData.GetDefWithDefID(firstRef, false);
                currencyExchangeDef = CurrencyExchangeChartData.GetDefWithDefID(firstRef, false);
                denMusicDef         = DenAudioChartData.GetDefWithDefID(firstRef, false);
                packStatusDef       = PackStatusChartData.GetDefWithDefID(firstRef, false);

                // Order decides ties: the pet table is checked before the avatar table, although
                // both return AvatarDef, so an ID present in both takes the pet's currency.
                if (avAccDef != null)
                {
                    currencyType = avAccDef.CurrencyType;
                }
                else if (denAccDef != null)
                {
                    currencyType = denAccDef.CurrencyType;
                }
                else if (denDef != null)
                {
                    currencyType = denDef.CurrencyType;
                }
                else if (petDef != null)
                {
                    currencyType = petDef.CurrencyType;
                }
                else if (avDef != null)
                {
                    currencyType = avDef.CurrencyType;
                }
                else if (currencyExchangeDef != null)
                {
                    currencyType = currencyExchangeDef.CurrencyType;
                }
                else if (denMusicDef != null)
                {
                    currencyType = denMusicDef.CurrencyType;
                }
                else if (packStatusDef != null)
                {   
                    currencyType = packStatusDef.CurrencyType;
                }
            }
        }

        // Every currency other than Sapphires, including the Gems default, maps to the GEM skin.
        if (currencyType == CurrencyType.Sapphires)
        {
            return UI_Shop.EStoreSkin.SAPPHIRE;
        }
        else
        {
            return UI_Shop.EStoreSkin.GEM;
        }
    }

    /// <summary>
    /// Classifies a store by probing each item table with the second entry of its first accessory
    /// list. NONE is returned when the store def, the list def or a second entry is missing, or
    /// when no table knows the ID.
    /// </summary>
    public static EStoreType GetStoreType(string inStoreDefID)
    {
        StoreDef storeDef = StoreChartData.GetDefWithDefID(inStoreDefID);
        if (storeDef == null)
        {
            return EStoreType.NONE;
        }
        if (storeDef.storeAccessoryRef.Count > 0)
        {
            StoreAccessoriesDef accDef = StoreAccessoriesChartData.GetDefWithDefID(storeDef.storeAccessoryRef[0]);
            if (accDef == null)
            {
                return EStoreType.NONE;
            }
            if (accDef.accessories.Count > 1)
            {
                AvatarAccessoryDef petAccDef            = null;
                AvatarAccessoryDef avAccDef             = null;
                DenAccessoryDef denAccDef               = null;
                DenDef denDef                           = null;
                AvatarDef avDef                         = null;
                AvatarDef petDef                        = null;
                CurrencyExchangeDef currencyExchangeDef = null;
                DenAudioDef denMusicDef                 = null;
                PackStatusDef packStatusDef             = null;

                string firstRef = accDef.accessories[1];

                // The pet accessory table is probed first because it and the avatar accessory
                // table both return AvatarAccessoryDef. Checking it first keeps pet accessories
                // from being reported as AVATARACCESSORY.
                petAccDef           = PetAccessoryChartData.GetDefWithDefID(firstRef, false);
                avAccDef            = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(firstRef, false);
                denAccDef           = DenAccessoryChartData.GetDefWithDefID(firstRef, false);
                denDef              = DenChartData.GetDefWithDefID(firstRef, false);
                avDef               = AvatarChartData.GetDefWithDefID(firstRef, false);
                petDef              = PetChartData.GetDefWithDefID(firstRef, false);
                currencyExchangeDef = CurrencyExchangeChartData.GetDefWithDefID(firstRef, false);
                denMusicDef         = DenAudioChartData.GetDefWithDefID(firstRef, false);
                packStatusDef       = PackStatusChartData.GetDefWithDefID(firstRef, false);

                if (petAccDef != null)
                {
                    return EStoreType.PETACCESSORY;
                }
                else if (avAccDef != null)
                {
                    return EStoreType.AVATARACCESSORY;
                }
                else if (denAccDef != null)
                {
                    return EStoreType.DENACCESSORY;
                }
                else if (denDef != null)
                {
                    return EStoreType.DEN;
                }
                else if (petDef != null)
                {
                    return EStoreType.PET;
                }
                else if (avDef != null)
                {
                    return EStoreType.AVATAR;
                }
                else if (currencyExchangeDef != null)
                {
                    return EStoreType.CURRENCYEXCHANGE;
                }
                else if (denMusicDef != null)
                {
                    return EStoreType.DENMUSIC;
                }
                else if (packStatusDef != null)
                {
                    return EStoreType.PACKSTATUS;
                }
                // Reached when the ID exists in none of the probed tables.
                return EStoreType.NONE;
            }
            else
            {
                return EStoreType.NONE;
            }
        }
        else
        {
            return EStoreType.NONE;
        }
    }

    /// <summary>
    /// Takes a store accessories def ID, not a store ID. It returns null when that def is missing
    /// and otherwise a new list in chart order, duplicates included, skipping index 0. Example:
    /// ["", "a", "b"] with only "a" buyable gives ["a"]; with inForceShow it gives ["a", "b"].
    /// </summary>
    public static List<string> GetStoreAccessories(string inStoreAccessoriesDefID, EStoreType inStoreType, bool inForceShow = false)
    {
        StoreAccessoriesDef accDef = StoreAccessoriesChartData.GetDefWithDefID(inStoreAccessoriesDefID);
        if (accDef == null)
        {
            return null;
        }

        List<string> accessories = new List<string>();
        for (int i = 0; i < accDef.accessories.Count; ++i)
        {
            // The first entry in the list is supposed to be invalid
            if (i > 0)
            {
                // Each remaining ID is looked up only in the table matching inStoreType. For NONE
                // or TRAVELINGSALESMAN no lookup runs, so purchasable stays null and entries
                // survive only when forced.
                string accRef = accDef.accessories[i];
                PurchasableDef purchasable = null;

                switch (inStoreType)
                {
                    case EStoreType.AVATARACCESSORY:      purchasable = AvatarAccessoryChartData.GetDefWithDefID(accRef); break;
                    case EStoreType.PETACCESSORY:         purchasable = PetAccessoryChartData.GetDefWithDefID(accRef, true); break;
                    case EStoreType.DEN:                  purchasable = DenChartData.GetDefWithDefID(accRef); break;
                    case EStoreType.PACKSTATUS:           purchasable = PackStatusChartData.GetDefWithDefID(accRef); break;
                    case EStoreType.DENACCESSORY:         purchasable = DenAccessoryChartData.GetDefWithDefID(accRef); break;
                    case EStoreType.AVATAR:               purchasable = AvatarChartData.GetDefWithDefID(accRef); break;
                    case EStoreType.PET:                  purchasable = PetChartData.GetDefWithDefID(accRef); break;
                    case EStoreType.CURRENCYEXCHANGE:     purchasable = CurrencyExchangeChartData.GetDefWithDefID(accRef); break;
                    case EStoreType.DENMUSIC:             purchasable = DenAudioChartData.GetDefWithDefID(accRef); break;

                    default: break;
                }

                // && binds tighter than ||, so the null check guards IsAvailableToBuy, and
                // inForceShow bypasses both the lookup result and availability.
                if (inForceShow || purchasable != null && purchasable.IsAvailableToBuy)
                {
                    accessories.Add(accRef);
                }
            }
        }
        return accessories;
    }

        /// <summary>
        /// Concatenates the filtered items of every accessory list on the store, in list order. A
        /// list is included only when its calendar def exists and IsAvailable, unless inForceShow
        /// is set. The return is null only when the store def is missing.
        /// </summary>
        public static List<string> GetAccessories(string inStoreDefID, EStoreType inStoreType, bool inForceShow = false)
    {
        StoreDef storeDef = StoreChartData.GetDefWithDefID(inStoreDefID);
        if (storeDef == null)
        {
            return null;
        }

        List<string> accessories = new List<string>();
        for (int i = 0; i < storeDef.storeAccessoryRef.Count; ++i)
        {
            // Despite its name, this holds a store accessories def ID. That def's own calendarRef
            // supplies the calendar checked below.
            string calendarRef = storeDef.storeAccessoryRef[i];
            StoreAccessoriesDef accDef = StoreAccessoriesChartData.GetDefWithDefID(calendarRef);
            CalendarDef calDef = CalendarChartData.GetDefWithDefID(accDef.calendarRef);
            if (inForceShow || calDef != null && calDef.IsAvailable)
            {
                // inForceShow is passed on, so forcing skips both the calendar check and the
                // per-item availability check.
                List<string> accs = StoreManager.GetStoreAccessories(calendarRef, inStoreType, inForceShow);
                accessories.AddRange(accs.ToArray());
            }
        }
        return accessories;
    }
    #endregion
    #region External Item Spawners
    /// <summary>
    /// Public wrapper that runs the private spawner on this component and finishes only when the
    /// spawn coroutine finishes.
    /// </summary>
    public IEnumerator External_SpawnStoreItem(string inStoreID, StoreAccessoryInfo inInfo, bool inTouchable)
    {
        yield return StartCoroutine(SpawnStoreItem(inStoreID, inInfo, inTouchable));
    }

    private IEnumerator SpawnStoreItem(string inStoreID, StoreAccessoryInfo inInfo, bool inTouchable)
    {
        // The three guards end the coroutine quietly, with no model loaded, when there is no info,
        // no accessory or an accessory that is inactive or disabled.
        if (inInfo == null)
        {
            yield break;
        }
        else if (inInfo.accessory == null)
        {
            yield break;
        }
        else if (!inInfo.accessory.isActiveAndEnabled)
        {
            yield break;
        }

        string path = string.Empty;
        // Each `as` cast gives null unless the def is of that type. The if-chains below test them
        // in a fixed order, so the first match wins.
        AvatarDef         avDef = inInfo.purchasableDef as AvatarDef;
        AvatarAccessoryDef avAccDef = inInfo.purchasableDef as AvatarAccessoryDef;
        DenAccessoryDef   denAccDef = inInfo.purchasableDef as DenAccessoryDef;
        DenDef            denDef = inInfo.purchasableDef as DenDef;
        if (avAccDef != null)
        {
            // The path arrives through the callback. If the callback never runs, path stays empty
            // and the length check below ends the coroutine.
            yield return GCR.instance.StartCoroutine(SharedUtils.GetAvatarAccessoryModelPath(avAccDef.defID,
                (string actionPath) =>
                {
                    path = actionPath;
                }, null, this.gameObject));
        }
        else if (denAccDef != null)
        {
            // Den accessory, den and avatar paths are built synchronously from bundle IDs. Pets
            // are AvatarDefs too, so they also take the Avatars path.
            path = denAccDef.fullBundleID + "/Model/";
        }
        else if (denDef != null)
        {
            path = "DenMaquettes/" + denDef.bundleID + "/Model/";
        }
        else if (avDef != null)
        {
            path = "Avatars/" + avDef.bundleID + "/Model_HQ";
        }

        // Defs of any other type, such as currency exchange or den music, leave all four casts
        // null and spawn nothing.
        if (avDef == null && denAccDef == null && denDef == null && avAccDef == null)
        {
            yield break;
        }
        if (path.Length == 0)
        {
            yield break;
        }

        GameObject storeModel = null;
        // The load is awaited through the object cache on the UI bundle queue. A null result is
        // reported with its path and ends the spawn.
        yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<GameObject>(path, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, (GameObject loadedObject) =>
        {
            storeModel = loadedObject;
        }));

        if (storeModel == null)
        {
            Dbg.Report("Store model is NULL for: " + path);
            yield break;
        }

        GameObject clone          = null;
        Vector3    euler          = Vector3.zero;
        bool       isWallItem     = false;
        Transform  storePivot     = null;
        Vector3    storePivotPosition      = Vector3.zero;

        // Checked again after the waits above. A Unity object destroyed while this coroutine was
        // waiting compares equal to null.
        if (inInfo.accessory == null)
        {
            yield break;
        }
        // The accessory is set up with the store ID, def and touchable flag before any model is
        // attached to it.
        StoreAccessory parentAccessory = inInfo.accessory.gameObject.GetComponent<StoreAccessory>();
        parentAccessory.External_SetupAccessory(inStoreID, inInfo.purchasableDef, inTouchable);

        // New instances appear 1000 units below the origin, out of view, until they are reparented
        // and their local position is zeroed further down.
        Vector3    spawnPos       = new Vector3(0, -1000f, 0);
        Quaternion spawnRot          = Quaternion.identity;
        // Only the den accessory and avatar accessory branches overwrite these. Dens, avatars and
        // pets keep zero offsets and scale 1.
        Vector3    tablePosOffset    = SharedUtils.Zero;
        Vector3    tableRotOffset    = SharedUtils.Zero;
        float      tableScale        = 1.0f;

        // Den accessory branch. It instantiates the model and requires a child named "storepivot",
        // whose local position is later subtracted from the table offset. A temporary DenItem then
        // supplies the collider bounds.
        if (denAccDef != null)
        {
            tablePosOffset = denAccDef.tablePosition;
            tableRotOffset = denAccDef.tableRotation;
            tableScale     = denAccDef.tableScale;
            // Wall items get an extra 90 degrees about X, applied to the accessory together with
            // tableRotOffset.
            isWallItem     = denAccDef.itemLocation == DenAccessoryDef.EItemLocation.WALL;

            clone        = SharedUtils.Instance(storeModel, spawnPos, spawnRot) as GameObject;
            storePivot         = clone.transform.FindChildByName("storepivot");
            if (storePivot == null)
            {
                yield break;
            }
            storePivotPosition = storePivot.transform.localPosition;

            DenItem denItem  = null;
            denItem          = clone.AddComponent<DenItem>();
            // Colour index 0, so the preview uses the def's first colour set when it has one.
            DenAccessoryInfo denAccInfo = GetDenAccessoryInfo(denAccDef);
            denItem.SetInfo(denAccInfo, false, true);

            // Waits one frame per pass until the DenItem has its box collider and touchable set,
            // because the bounds below are read from that collider.
            while (denItem.boxCollider == null || denItem.touchable == null)
            {
                yield return null; // Needed for some weird timing issue with Unity and variable initialization. It's unknown why this is happening.
            }

            // Adjust for collider rotations etc
            Vector3 bc_size   = SharedUtils.Zero;
            Vector3 bc_center = SharedUtils.Zero;

            // bc_center starts at zero, so adding bc.center leaves the collider's own centre. Both
            // values are copied onto the accessory's collider when it has one.
            BoxCollider bc = denItem.boxCollider;
            if (isWallItem)
            {
                euler.x += 90;
            }
            bc_center += bc.center;
            bc_size    = bc.size;

            if (inInfo.accessory.boxCollider != null)
            {
                inInfo.accessory.boxCollider.center = bc_center;
                inInfo.accessory.boxCollider.size   = bc_size;
            }

            // Remove the den item because we don't need it after we determined the collider bounds
            Destroy(denItem.boxCollider);
            Destroy(denItem.sphereCollider);
            Destroy(denItem.touchable);
            // Interactive and attached objects are removed one by one, before the colliders they
            // use.
            for (int i = 0; i < denItem._interactiveObjects.Count; i++)
            {
                Destroy(denItem._interactiveObjects[i]);
            }
            for (int i = 0; i < denItem._attachedObjects.Count; i++)
            {
                Destroy(denItem._attachedObjects[i]);
            }
            // These must be removed last because other objects are using them
            if (denAccDef.canClimb == false)
            {
                // Only items that cannot be climbed lose the mesh collider, rigidbody and DenItem.
                // Climbable items keep all three on the preview.
                Destroy(denItem.meshCollider);
                Destroy(denItem.GetComponent<Rigidbody>());
                Destroy(denItem);
            }
            // Layer set on the clone only. The whole accessory hierarchy is set again at the end
            // of the spawn.
            clone.transform.SetLayer(GetLayer.InteractableCollision(false));
        }
        else if (denDef != null)
        {
            // Den branch: the same pivot requirement, with no table offsets and no DenItem.
            clone = SharedUtils.Instance(storeModel, spawnPos, spawnRot) as GameObject;
            storePivot  = clone.transform.FindChildByName("storepivot");
            if (storePivot == null)
            {
                yield break;
            }
            storePivotPosition = storePivot.transform.localPosition;

            List<Renderer> rends = SharedUtils.GetRenderers(clone.transform, true);
            // Waits until end of frame before fitting colliders to the newly instantiated
            // renderers.
            yield return new WaitForEndOfFrame();
            // Unity fits a newly added BoxCollider to its object's mesh bounds. That size and
            // centre are copied to the accessory and the temporary collider is destroyed. Each
            // pass overwrites the last, so with three renderers the accessory ends up with the
            // third renderer's bounds.
            for (int i = 0; i < rends.Count; i++)
            {
                BoxCollider bc      = rends[i].gameObject.AddComponent<BoxCollider>();
                Vector3     bc_size = SharedUtils.Zero;
                Vector3     bc_pos  = SharedUtils.Zero;

                bc_size   = bc.size;
                bc_pos   += bc.center;
                inInfo.accessory.boxCollider.size   = bc_size;
                inInfo.accessory.boxCollider.center = bc_pos;

                Destroy(bc);
            }
        }
        else if (avAccDef != null)
        {
            // Avatar accessory branch: it takes table offsets from the def, then sizes the
            // collider from renderers the same way as dens.
            tablePosOffset = avAccDef.tablePosition;
            tableRotOffset = avAccDef.tableRotation;
            tableScale     = avAccDef.tableScale;

            clone = SharedUtils.Instance(storeModel, spawnPos, spawnRot) as GameObject;
            storePivot  = clone.transform.FindChildByName("storepivot");
            if (storePivot == null)
            {
                yield break;
            }
            storePivotPosition = storePivot.transform.localPosition;

            List<Renderer> rends = SharedUtils.GetRenderers(clone.transform, true);
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < rends.Count; i++)
            {
                BoxCollider bc      = rends[i].gameObject.AddComponent<BoxCollider>();
                Vector3     bc_size = SharedUtils.Zero;
                Vector3     bc_pos  = SharedUtils.Zero;

                bc_size   = bc.size;
                bc_pos   += bc.center;
                inInfo.accessory.boxCollider.size   = bc_size;
                inInfo.accessory.boxCollider.center = bc_pos;

                Destroy(bc);
            }
        }
        else if (avDef != null && avDef.isPet == false)
        {
            // Non-pet avatar branch. It builds a default AvatarInfo and creates a live actor
            // instead of instantiating the loaded model, which then only supplies the names set
            // below.
            ActorBase         spawnedActor = null;
            AvatarInfo         avatarInfo  = GetAvatarInfo(avDef);

            // Awaited. The callback stores the actor, and a null actor ends the spawn.
            yield return GCR.instance.StartCoroutine(AvatarManager.CreateAvatarAndWait("29427",
                avatarInfo,
                spawnPos,
                spawnRot,
                (ActorBase loadedActor) =>
                    {
                        spawnedActor = loadedActor;
                }, false));

            if (spawnedActor == null)
            {
                yield break;
            }

            clone = spawnedActor.gameObject;
            // Avatars get a unit collider centred on the accessory origin instead of renderer
            // bounds.
            if (inInfo.accessory.boxCollider != null)
            {
                inInfo.accessory.boxCollider.size   = SharedUtils.One;
                inInfo.accessory.boxCollider.center = SharedUtils.Zero;
            }
        }
        else if (avDef != null && avDef.isPet == true)
        {
            // Pet branch: a default PetInfo and the same actor creation as avatars, with a
            // different ID as the first argument.
            ActorBase spawnedActor = null;
            PetInfo petInfo = GetPetInfo(avDef);

            yield return GCR.instance.StartCoroutine(AvatarManager.CreateAvatarAndWait("35288",
                petInfo,
                spawnPos,
                spawnRot,
                (ActorBase loadedActor) =>
                    {
                        spawnedActor = loadedActor;
                }, false));

            if (spawnedActor == null)
            {
                yield break;
            }

            clone = spawnedActor.gameObject;
            if (inInfo.accessory.boxCollider != null)
            {
                // Sizes the collider from renderers without the end-of-frame wait, and only when
                // the accessory has a box collider. As above, the last renderer's bounds win.
                List<Renderer> rends = SharedUtils.GetRenderers(clone.transform, true);
                for (int i = 0; i < rends.Count; i++)
                {
                    BoxCollider bc = rends[i].gameObject.AddComponent<BoxCollider>();
                    Vector3 bc_size = SharedUtils.Zero;
                    Vector3 bc_pos = SharedUtils.Zero;

                    bc_size = bc.size;
                    bc_pos += bc.center;
                    inInfo.accessory.boxCollider.size = bc_size;
                    inInfo.accessory.boxCollider.center = bc_pos;

                    Destroy(bc);
                }
            }
        }

        // A chart scale of 0 would shrink the preview to nothing, so it is treated as 1. Any other
        // value is kept.
        if (tableScale == 0.0f) // Table scale overwrite fix
        {
            tableScale = 1.0f;
        }
        // Both the clone and the accessory take the loaded model's name, including for avatars and
        // pets, whose clone is the created actor.
        clone.name                    = storeModel.name;
        inInfo.accessory.transform.gameObject.name = storeModel.name;

        // Attachments are started on the GCR instance and not awaited. They load while the
        // placement below continues.
        GCR.instance.StartCoroutine(SpawnAttachments(clone, inInfo.purchasableDef));

        // Reset the store accessory position to the pure offset of the store accessory
        inInfo.accessory.transform.localEulerAngles += tableRotOffset + euler;

        // Uniform scale from the chart value, after the zero check above.
        inInfo.accessory.transform.localScale        = tableScale * Vector3.one;

        // This position is relative to the rotation of the store item
        Vector3 newPos = inInfo.accessory.transform.localPosition;
        // The table offset minus the pivot's local position is applied along the accessory's
        // right, up and forward axes, after the rotation above. Example: offset y 0.2 and pivot y
        // 0.5 move the accessory 0.3 along its down direction.
        newPos += inInfo.accessory.transform.right   * (tablePosOffset.x - storePivotPosition.x);
        newPos += inInfo.accessory.transform.up      * (tablePosOffset.y - storePivotPosition.y);
        newPos += inInfo.accessory.transform.forward * (tablePosOffset.z - storePivotPosition.z);
        // Added to the current local position, so like the rotation it builds on whatever
        // placement the accessory already had.
        inInfo.accessory.transform.localPosition = newPos;

        // This is a hack to make the item a child of the store visuals without changing the accessories position
        clone.transform.parent = inInfo.accessory.transform;
        // Zeroing local position and scale after parenting puts the model exactly on the
        // accessory. Avatars and pets turn by the def's uiDaisRotation about Y, and everything
        // else faces the accessory's forward.
        if (avDef != null)
        {
            clone.transform.localEulerAngles = new Vector3(0.0f, avDef.uiDaisRotation, 0.0f);
        }
        else
        {
            clone.transform.localEulerAngles = SharedUtils.Zero;
        }
        clone.transform.localScale       = SharedUtils.One;
        clone.transform.localPosition    = SharedUtils.Zero;
        clone.transform.SplitAllMaterials();

        // Stop the store item from falling
        Rigidbody rb  = clone.transform.parent.gameObject.AddComponent<Rigidbody>();
        // A kinematic body ignores gravity and forces, so the accessory stays where it was placed
        // above.
        rb.isKinematic                   = true;
        rb.useGravity                    = false;

        // Recolouring runs only for den accessories and avatar accessories, with -1 as the colour
        // argument. The vertex count output is not read.
        if (denDef == null && avDef == null)
        {
            int vertexCount = 0;
            SharedUtils.ChangeColor(clone, inInfo.purchasableDef, -1, out vertexCount, true);
        }

        if (denAccDef != null)
        {
            // Applied recursively to the accessory and all of its children, so the accessory root
            // and any attachments spawned by then share the clone's layer.
            clone.transform.parent.gameObject.SetLayerRecursively(GetLayer.InteractableCollision(false));
        }
    }

    public static AvatarInfo GetAvatarInfo(AvatarDef inDef)
    {
        return AvatarInfo.CreateDefault(inDef);
    }

    public static PetInfo GetPetInfo(AvatarDef inDef)
    {
        return PetInfo.CreateDefault(inDef);
    }

    /// <summary>
    /// Uses the first colour set and needs at least four colour IDs in it, or the indexing throws.
    /// </summary>
    public static ClothingInfo GetAvatarAccessoryInfo(AvatarAccessoryDef inDef)
    {
        ClothingInfo avatarAccessoryInfo = new ClothingInfo();
        avatarAccessoryInfo.def        = inDef;
        avatarAccessoryInfo.color1DefID = inDef.colorDefIDs[0][0];
        avatarAccessoryInfo.color2DefID = inDef.colorDefIDs[0][1];
        avatarAccessoryInfo.color3DefID = inDef.colorDefIDs[0][2];
        avatarAccessoryInfo.color4DefID = inDef.colorDefIDs[0][3];
        avatarAccessoryInfo.cost        = inDef.GetCost();
        return avatarAccessoryInfo;
    }

    public static HotspotItemInfo GetHotSpotItemInfo(string inDefID, int inColorIdx = 0)
    {
        // Invalid IDs return null without a lookup. Valid ones go to the def overload.
        if (BaseDef.isValidDefID(inDefID) == false)
        {
            return null;
        }

        DenAccessoryDef def = DenAccessoryChartData.GetDefWithDefID(inDefID);
        return GetHotSpotItemInfo(def, inColorIdx);
    }

    public static HotspotItemInfo GetHotSpotItemInfo(DenAccessoryDef inDef, int inColorIdx = 0)
    {

        HotspotItemInfo hotspotItemInfo = new HotspotItemInfo();
        hotspotItemInfo.def = inDef;
        // Colours are copied only when the index is below the number of colour sets. Otherwise the
        // colour IDs keep the HotspotItemInfo defaults.
        if (inColorIdx < inDef.colorDefIDs.Count)
        {
            hotspotItemInfo.color1DefID = inDef.colorDefIDs[inColorIdx][0];
            hotspotItemInfo.color2DefID = inDef.colorDefIDs[inColorIdx][1];
            hotspotItemInfo.color3DefID = inDef.colorDefIDs[inColorIdx][2];
            hotspotItemInfo.color4DefID = inDef.colorDefIDs[inColorIdx][3];
        }

        // invId is set to -1 on every info this method builds.
        hotspotItemInfo.invId = -1;
        hotspotItemInfo.cost = inDef.GetCost();
        return hotspotItemInfo;
    }

    /// <summary>
    /// Same validation and delegation as the hotspot overload. SpawnStoreItem calls the def
    /// overload directly with index 0.
    /// </summary>
    public static DenAccessoryInfo GetDenAccessoryInfo(string inDefID, int inColorIdx = 0)
    {
        if (BaseDef.isValidDefID(inDefID) == false)
        {
            return null;
        }
        DenAccessoryDef def = DenAccessoryChartData.GetDefWithDefID(inDefID);
        return GetDenAccessoryInfo(def, inColorIdx);
    }

    public static DenAccessoryInfo GetDenAccessoryInfo(DenAccessoryDef inDef, int inColorIdx = 0)
    {

        DenAccessoryInfo denAccInfo = new DenAccessoryInfo();
        denAccInfo.def = inDef;
        // An out-of-range index leaves the colours unset and still fills def, invId and cost.
        if (inColorIdx < inDef.colorDefIDs.Count)
        {
            denAccInfo.color1DefID = inDef.colorDefIDs[inColorIdx][0];
            denAccInfo.color2DefID = inDef.colorDefIDs[inColorIdx][1];
            denAccInfo.color3DefID = inDef.colorDefIDs[inColorIdx][2];
            denAccInfo.color4DefID = inDef.colorDefIDs[inColorIdx][3];
        }

        denAccInfo.invId = -1;
        denAccInfo.cost = inDef.GetCost();

        return denAccInfo;
    }

    /// <summary>
    /// Den items carry only the def and its cost, with no colour data.
    /// </summary>
    public static DenRoomItemInfo GetDenInfo(DenDef inDef)
    {
        return new DenRoomItemInfo() { def = inDef, cost = inDef.GetCost() };
    }

    /// <summary>
    /// Runs after the model is parented. Avatar accessories with an attachment get one model from
    /// their bundle. Den accessories with data get one instance per entry in their data object's
    /// attachment list.
    /// </summary>
    private IEnumerator SpawnAttachments(GameObject inGameObject, PurchasableDef inDef)
    {
        AvatarAccessoryDef avatarAccDef = inDef as AvatarAccessoryDef;
        DenAccessoryDef  denAccDef   = inDef as DenAccessoryDef;

        string path = string.Empty;
        // Attachments are instantiated 10000 units up, out of view, and then snapped to their
        // parent with zero local position and rotation.
        Vector3 spawnLocation = new Vector3(0.0f, 10000.0f, 0.0f);

        if (avatarAccDef != null)
        {
            // Avatar accessories without an attachment flag skip loading.
            if (!avatarAccDef.hasAttachment)
            {
                yield break;
            }
            path = inDef.fullBundleID + "/Model1/Attachment/";

            GameObject asset = null;
            yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<GameObject>(path, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, (GameObject loadedObject) =>
            {
                asset = loadedObject;
            }));

            if (asset == null)
            {
                yield break;
            }

            GameObject spawned = SharedUtils.Instance(asset, spawnLocation, Quaternion.identity) as GameObject;
            // The single avatar attachment is parented to the clone's root.
            spawned.transform.parent = inGameObject.transform;
            spawned.transform.localPosition = Vector3.zero;
            spawned.transform.localRotation = Quaternion.identity;

        }
        else if (SharedUtils.DenAccDefHasData(denAccDef))
        {
            DenAccessoryDataObject data = null;
            // The data object path is built from the den accessory's bundleID and is loaded
            // through the same object cache.
            string dataPath = "DenAccessories/" + denAccDef.bundleID + "/Data";
            yield return StartCoroutine(ObjectCacheManager.instance.GetCachedObject<DenAccessoryDataObject>(dataPath, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, (DenAccessoryDataObject loadedObject) =>
            {
                data = loadedObject;
            }));

            if (data == null)
            {
                yield break;
            }

            if (data.attachmentInfo.Count == 0)
            {
                yield break;
            }

            for (int i = 0; i < data.attachmentInfo.Count; ++i)
            {
                Transform attachTransform = inGameObject.transform.FindChildByName(data.attachmentInfo[i].attachNodeName);
                // When the named attach node is missing, the attachment goes on the clone's root
                // instead.
                if (attachTransform == null)
                {
                    attachTransform = inGameObject.transform;
                }

                GameObject attachment = (GameObject)SharedUtils.Instance(data.attachmentInfo[i].objectReference, spawnLocation, Quaternion.identity);
                // A null instance stops the loop. Attachments created before it stay in place.
                if (attachment == null)
                {
                    yield break;
                }

                attachment.transform.parent = attachTransform;
                attachment.transform.localPosition = Vector3.zero;
                attachment.transform.localRotation = Quaternion.identity;
            }
        }
    }
    #endregion
    #region Store Status
    public static void SetStoreStatus(PurchasableDef inPurchasableDef, UI_Btn_Master.ObjectStoreStatus inStatusObjects)
    {
        // The status group is shown only for buyable items, and its label and background are
        // filled only then.
        SharedUtils.SetActiveUI(inStatusObjects.groupStatus, inPurchasableDef.IsAvailableToBuy);
        if (inPurchasableDef.IsAvailableToBuy)
        {
            SetStoreDaysRemaining(inPurchasableDef, inStatusObjects.labelStoreStatus, inStatusObjects.spriteStoreStatusBG);
        }
    }

    /// <summary>
    /// The first matching case sets text and background colour: rare, then new, then last day, then
    /// leaving soon, then the store status. The label keeps its own colour with alpha forced to 1.
    /// A background left black means no case set it, and both widgets are hidden.
    /// </summary>
    public static void SetStoreDaysRemaining(PurchasableDef inPurchasableDef, UILabel inLabel, UISprite inSprite)
    {
        UnityEngine.Color labelColor = UnityEngine.Color.black;
        UnityEngine.Color  bgColor = UnityEngine.Color.black;

        if (inLabel != null)
        {
            labelColor   = inLabel.color;
            labelColor.a = 1f;
        }

        string str   = string.Empty;

        // Rare takes precedence over every other status, including last day.
        if (inPurchasableDef.isRare) 
        {
            string rareRefID = "34960";
            str              = LocalizationChartData.GetString(rareRefID);
            bgColor          = SharedUtils.SetColor(150, 9, 255, 255);
        }
        else if (inPurchasableDef.IsNew)
        {
            string newRefID = "17599";

            str        = LocalizationChartData.GetString(newRefID);
            bgColor    = SharedUtils.SetColor(150, 9, 255, 255);
        }
        else if (inPurchasableDef.DaysUntilLeavesStore == 0)
        {
            // DaysUntilLeavesStore of 0 is caught here, before the leaving-soon check.
            string lastDayRefID = "25836";
            
            str     = LocalizationChartData.GetString(lastDayRefID);
            bgColor = SharedUtils.SetColor(0, 86, 255, 255);
        }
        else if (inPurchasableDef.IsLeavingSoon)
        {
            string soonRefID    = "25835";
            string dayLeftRefID = "33976";

            // Zero is handled above, so this switches to the single-day text for 1. Example: 3
            // days fills the first format with 3, and 1 day fills the second with 1.
            if (inPurchasableDef.DaysUntilLeavesStore <= 1)
            {
                soonRefID = dayLeftRefID;
            }

            string strSoon = LocalizationChartData.GetString(soonRefID); 
            str     = string.Format(strSoon, inPurchasableDef.DaysUntilLeavesStore);
            bgColor = SharedUtils.SetColor(255, 132, 0, 255);
        }
        else
        {
            // Status values not listed in this switch leave the background black, and the check
            // below hides the widgets.
            switch (inPurchasableDef.GetStoreStatus())
            {
                case PurchasableDefStatus.Clearance:
                {
                    str     = LocalizationChartData.GetString("17600");
                    bgColor = SharedUtils.SetColor(150, 9, 255, 255);
                    break;
                }
                case PurchasableDefStatus.Dev:
                {
                    str     = LocalizationChartData.GetString("21576");
                    bgColor = SharedUtils.SetColor(150, 9, 255, 255);
                    break;
                }
                case PurchasableDefStatus.Endangered:
                {
                    str     = LocalizationChartData.GetString("21575");
                    bgColor = SharedUtils.SetColor(150, 9, 255, 255);
                    break;
                }
                case PurchasableDefStatus.New:
                {
                    str     = LocalizationChartData.GetString("17599");
                    bgColor = SharedUtils.SetColor(150, 9, 255, 255);
                    break;
                }
                case PurchasableDefStatus.OnSale:     
                {
                    str     = LocalizationChartData.GetString("27481");
                    bgColor = SharedUtils.SetColor(150, 9, 255, 255);
                    break;
                }
                case PurchasableDefStatus.None:
                case PurchasableDefStatus.Normal:
                {
                    str      = LocalizationChartData.GetString("29015");
                    // None and Normal make both colours fully transparent. The background then no
                    // longer equals opaque black, so the widgets stay active, but the text is
                    // invisible.
                    bgColor.a       = 0f;
                    labelColor.a    = 0f;
                    break;
                }
            }
        }

        // Hide if still black
        if (bgColor == UnityEngine.Color.black)
        {
            // Only the game objects are deactivated. The previous text and colours stay on them.
            SharedUtils.SetActiveUI(inLabel.gameObject, false);
            SharedUtils.SetActiveUI(inSprite.gameObject, false);
            return;
        }

        if (inSprite != null)
        {
            inSprite.color = bgColor;
        }
            
        if (inLabel != null)
        {
            inLabel.color = labelColor;
            inLabel.text  = str;
        }
    }

    public static void UpdatePriceTagColor(PurchasableDef info, UISprite spritePriceTag, UILabel labelPriceTag, GameObject gameObjectTween)
    {
        // Green tones when the current user can afford the def, red tones otherwise. The tween
        // group is played in both cases.
        bool canAfford = UserInfo.Me.CanAfford(info);
        if (canAfford)
        {
            spritePriceTag.color = SharedUtils.SetColor(159, 255, 103);
            labelPriceTag.color = SharedUtils.SetColor( 35, 116,  46);
        }
        else
        {
            spritePriceTag.color = SharedUtils.SetColor(221, 96, 71);
            labelPriceTag.color = SharedUtils.SetColor(116, 44, 29);
        }

        UIUtils.PlayTweenGroup("PriceTag", true, true);
    }
    #endregion
    #region Item Purchasing
    // Follows the purchase OSQ. Checks affordabliy etc
    public static void PurchaseItem(PurchasableDef inDef)
    {
        // Each shorter overload passes defaults on to the next: empty store ID, colour index -1,
        // no callback, NONE, no pet info and empty name IDs.
        PurchaseItem(inDef, string.Empty);
    }

    public static void PurchaseItem(PurchasableDef inDef, string inStoreDefID)
    {
        PurchaseItem(inDef, inStoreDefID, -1);    
    }

    public static void PurchaseItem(PurchasableDef inDef, string inStoreDefID, int inColorIndex)
    {
        PurchaseItem(inDef, inStoreDefID, inColorIndex, null);
    }

    public static void PurchaseItem(PurchasableDef inDef, string inStoreDefID, int inColorIndex, Action inOnComplete)
    {
        PurchaseItem(inDef, inStoreDefID, inColorIndex, inOnComplete, EStoreType.NONE);
    }

    public static void PurchaseItem(PurchasableDef inDef, string inStoreDefID, int inColorIndex, Action inOnComplete, EStoreType inStoreType)
    {
        PurchaseItem(inDef, inStoreDefID, inColorIndex, inOnComplete, inStoreType, null, string.Empty, string.Empty);
    }

    public static void PurchaseItem(PurchasableDef inDef, string inStoreDefID, int inColorIndex, Action inOnComplete, EStoreType inStoreType, PetInfo inPetInfo, string inNameDefID1, string inNameDefID2)
    {
        // hasLicense is false here, so affordability alone decides which branch runs.
        bool canAfford = UserInfo.Me.CanAfford(inDef);
        bool hasLicense = false;

        if (canAfford || hasLicense)
        {
            // Currency exchange items go to a request by def ID. Every other store type grants the
            // item with the store, colour, pet and name arguments.
            if (inStoreType == EStoreType.CURRENCYEXCHANGE)
            {
                ShopXtHandler.RequestCurrencyExchange(inDef.defID);
            }
            else
            {
                SharedUtils.GiveItem(inDef, inStoreDefID, inColorIndex, inPetInfo, inNameDefID1, inNameDefID2);
            }
        }
        else if (!canAfford)
        {
            // The popup is told when the purchase is a currency exchange. Any open pet shop window
            // has its loading state cleared, because no purchase will follow.
            SharedUtils.ShowCantAffordPopup(inDef.GetCost(), inDef.CurrencyType, inDef.localizedNameID, inStoreType == EStoreType.CURRENCYEXCHANGE);

            if (UI_Window_PetShop.instance != null)
            {
                UI_Window_PetShop.instance.Loading(false);
            }
        }
        else
        {
            string popupTitle   = LocalizationChartData.GetString("17397");
            string popupContent = LocalizationChartData.GetString("17637");

            AJPWWindowManager.QueuePopupOK(popupContent, popupTitle);
        }

        // The callback runs before this method returns, after either the request or the
        // can't-afford popup, and whether or not the user could pay.
        if (inOnComplete != null)
        {
            inOnComplete();
        }
    }
    #endregion
}
