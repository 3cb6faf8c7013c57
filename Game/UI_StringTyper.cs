/*
 * Declares a purpose enum and a component that holds a lazily fetched UILabel, a per-letter delay,
 * a pack position and gem-shop key strings. The class itself defines no methods beyond the label
 * getter.
 */
using UnityEngine;

/// <summary>
/// None is -1, so GemShop, the first real purpose, is 0.
/// </summary>
public enum UI_StringTyperPurpose : sbyte
{
    None = -1,
    GemShop,
    InventoryRecycle,
    ShopBalanceRecovery,
    WorldRecording,
    GemShopGiftPack,
    ProfilePageBanner
}


public class UI_StringTyper : ManagedBehaviour
{
    private UILabel _cachedLabel;
    /// <summary>
    /// Fetches the UILabel on first read and caches it, and fetches again whenever the cached value
    /// is null.
    /// </summary>
    public UILabel cachedLabel
    {
        get
        {
            if(_cachedLabel == null)
            {
                _cachedLabel = GetComponent<UILabel>();
            }

            return _cachedLabel;
        } 
    }

    public float secondsBetweenLetter;
    public UI_WindowLiveShopPacks.PackPosition packPosition = UI_WindowLiveShopPacks.PackPosition.Middle;

    private const string GEMSHOP_DEF_ID = "_gshop_gem_";
    private const string GEMSHOP_DEF_ID_GIFTPACK = "_gshop_gpack_";
    public const string GEMSHOP_TEXT_START_KEY = "ui_gemshop_txt_defid_";

    private float _timer = 0f;


    [Header("Deprecated Src")]
    public int typePosition;
    public SuperTextMesh SuperTextMeshSrc;

}
