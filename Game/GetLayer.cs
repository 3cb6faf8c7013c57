/*
 * Maps named Unity layers to either their layer index or a one-bit layer mask, and caches each
 * result in a static field so the name lookup runs only once per value. Every accessor has the
 * same shape: a bool argument picks which of two caches to read, -1 marks an empty cache, and the
 * matching LayerMask call fills it on first use. A layer's index and mask are cached separately,
 * so asking for one does not fill the other. No setup call is needed, because the first call to
 * any accessor does the lookup.
 */
using UnityEngine;

public static class GetLayer
{
    #region Layer Properties

    /// <summary>
    /// Cached layer index, where -1 means not yet looked up. NameToLayer itself returns -1 for a
    /// name missing from the project's layer settings, so a missing layer is never cached and is
    /// looked up again on every call.
    /// </summary>
    private static int _player = -1;
    /// <summary>
    /// With inReturnMask false this returns the layer index, for example 8 if Player sits in slot
    /// 8. With true it returns the mask with only that slot's bit set, 1 &lt;&lt; 8 = 256, which is
    /// the form physics queries take as a layerMask. The two results differ, so callers must pass
    /// the flag that matches the API they feed.
    /// </summary>
    public static int Player(bool inReturnMask = false)
    {
        // The mask branch returns early and leaves _player untouched, so the index cache fills
        // only on a non-mask call, and the reverse holds for the mask cache.
        if(inReturnMask)
        {
            if(_playerMask == -1)
            {
                // GetMask gives 0 rather than -1 when the name is unknown. So, unlike the index,
                // an unknown name is cached as an empty mask and later calls keep returning 0
                // without another lookup.
                _playerMask = LayerMask.GetMask("Player");
            }

            // The LayerMask field converts implicitly to int here, and also in the -1 comparison
            // above.
            return _playerMask;
        }

        if(_player == -1)
        {
            _player = LayerMask.NameToLayer("Player");
        }

        return _player;
    }

    /// <summary>
    /// Declared after the method that reads it. All static initialisers run before the class is
    /// first used, so this field's position does not affect its -1 starting value.
    /// </summary>
    private static LayerMask _playerMask = -1;


    private static int _playerInteract = -1;
    /// <summary>
    /// Same two-cache pattern as Player, keyed by the exact layer name string; a misspelt name does
    /// not throw, it yields -1 or 0.
    /// </summary>
    public static int PlayerInteract(bool inReturnMask = false)
    {
        if(inReturnMask)
        {
            if(_playerInteractMask == -1)
            {
                _playerInteractMask = LayerMask.GetMask("PlayerInteract");
            }

            return _playerInteractMask;
        }

        if(_playerInteract == -1)
        {
            _playerInteract = LayerMask.NameToLayer("PlayerInteract");
        }

        return _playerInteract;
    }

    private static LayerMask _playerInteractMask = -1;


    private static int _namebadgeCollision = -1;
    public static int NamebadgeCollision(bool inReturnMask = false)
    {
        if(inReturnMask)
        {
            if(_namebadgeCollisionMask == -1)
            {
                _namebadgeCollisionMask = LayerMask.GetMask("NamebadgeCollision");
            }

            return _namebadgeCollisionMask;
        }

        if(_namebadgeCollision == -1)
        {
            _namebadgeCollision = LayerMask.NameToLayer("NamebadgeCollision");
        }

        return _namebadgeCollision;
    }

    private static LayerMask _namebadgeCollisionMask = -1;


    private static int _ebook = -1;
    /// <summary>
    /// The method name and the layer string must match the project's layer settings exactly,
    /// including case, or the lookup fails quietly.
    /// </summary>
    public static int EBook(bool inReturnMask = false)
    {
        if(inReturnMask)
        {
            if(_ebookMask == -1)
            {
                _ebookMask = LayerMask.GetMask("EBook");
            }

            return _ebookMask;
        }

        if(_ebook == -1)
        {
            _ebook = LayerMask.NameToLayer("EBook");
        }

        return _ebook;
    }

    private static LayerMask _ebookMask = -1;


    private static int _touchCollision = -1;
    /// <summary>
    /// One of three touch layers. Each has its own pair of caches, so TouchCollision,
    /// TouchCollisionLocal and TouchCollisionPanZoom never share a value even if two of them
    /// resolve to the same slot.
    /// </summary>
    public static int TouchCollision(bool inReturnMask = false)
    {
        if(inReturnMask)
        {
            if(_touchCollisionMask == -1)
            {
                _touchCollisionMask = LayerMask.GetMask("TouchCollision");
            }

            return _touchCollisionMask;
        }

        if(_touchCollision == -1)
        {
            _touchCollision = LayerMask.NameToLayer("TouchCollision");
        }

        return _touchCollision;
    }

    private static LayerMask _touchCollisionMask = -1;


    private static int _touchCollisionLocal = -1;
    public static int TouchCollisionLocal(bool inReturnMask = false)
    {
        if(inReturnMask)
        {
            if(_touchCollisionLocalMask == -1)
            {
                _touchCollisionLocalMask = LayerMask.GetMask("TouchCollisionLocal");
            }

            return _touchCollisionLocalMask;
        }

        if(_touchCollisionLocal == -1)
        {
            _touchCollisionLocal = LayerMask.NameToLayer("TouchCollisionLocal");
        }

        return _touchCollisionLocal;
    }

    private static LayerMask _touchCollisionLocalMask = -1;


    private static int _touchCollisionPanZoom = -1;
    public static int TouchCollisionPanZoom(bool inReturnMask = false)
    {
        if(inReturnMask)
        {
            if(_touchCollisionPanZoomMask == -1)
            {
                _touchCollisionPanZoomMask = LayerMask.GetMask("TouchCollisionPanZoom");
            }

            return _touchCollisionPanZoomMask;
        }

        if(_touchCollisionPanZoom == -1)
        {
            _touchCollisionPanZoom = LayerMask.NameToLayer("TouchCollisionPanZoom");
        }

        return _touchCollisionPanZoom;
    }

    private static LayerMask _touchCollisionPanZoomMask = -1;


    private static int _denCollision = -1;
    public static int DenCollision(bool inReturnMask = false)
    {
        if(inReturnMask)
        {
            if(_denCollisionMask == -1)
            {
                _denCollisionMask = LayerMask.GetMask("DenCollision");
            }

            return _denCollisionMask;
        }

        if(_denCollision == -1)
        {
            _denCollision = LayerMask.NameToLayer("DenCollision");
        }

        return _denCollision;
    }

    private static LayerMask _denCollisionMask = -1;


    private static int _interactableCollision = -1;
    public static int InteractableCollision(bool inReturnMask = false)
    {
        if(inReturnMask)
        {
            if(_interactableCollisionMask == -1)
            {
                _interactableCollisionMask = LayerMask.GetMask("InteractableCollision");
            }

            return _interactableCollisionMask;
        }

        if(_interactableCollision == -1)
        {
            _interactableCollision = LayerMask.NameToLayer("InteractableCollision");
        }

        return _interactableCollision;
    }

    private static LayerMask _interactableCollisionMask = -1;


    private static int _interactivePhysObject = -1;
    public static int InteractivePhysObject(bool inReturnMask = false)
    {
        if(inReturnMask)
        {
            if(_interactivePhysObjectMask == -1)
            {
                _interactivePhysObjectMask = LayerMask.GetMask("InteractivePhysObject");
            }

            return _interactivePhysObjectMask;
        }

        if(_interactivePhysObject == -1)
        {
            _interactivePhysObject = LayerMask.NameToLayer("InteractivePhysObject");
        }

        return _interactivePhysObject;
    }

    private static LayerMask _interactivePhysObjectMask = -1;


    private static int _defaultCollision = -1;
    /// <summary>
    /// Named DefaultCollision, but it looks up Unity's built-in Default layer, which is slot 0. It
    /// therefore returns 0 for the index and 1 for the mask, and changing the string here changes
    /// what every caller of this method hits.
    /// </summary>
    public static int DefaultCollision(bool inReturnMask = false)
    {
        if(inReturnMask)
        {
            if(_defaultCollisionMask == -1)
            {
                _defaultCollisionMask = LayerMask.GetMask("Default");
            }

            return _defaultCollisionMask;
        }

        // Slot 0 is a valid index, and it is the reason the empty marker is -1 rather than 0. With
        // a 0 marker, the Default index would be looked up again on every call.
        if(_defaultCollision == -1)
        {
            _defaultCollision = LayerMask.NameToLayer("Default");
        }

        return _defaultCollision;
    }

    private static LayerMask _defaultCollisionMask = -1;


    private static int _fadingObject = -1;
    public static int FadingObject(bool inReturnMask = false)
    {
        if(inReturnMask)
        {
            if(_fadingObjectMask == -1)
            {
                _fadingObjectMask = LayerMask.GetMask("FadingObject");
            }

            return _fadingObjectMask;
        }

        if(_fadingObject == -1)
        {
            _fadingObject = LayerMask.NameToLayer("FadingObject");
        }

        return _fadingObject;
    }

    private static LayerMask _fadingObjectMask = -1;


    private static int _miniGame = -1;
    /// <summary>
    /// MiniGame and MiniGameUI are separate layers with separate caches, so a mask from one does
    /// not include the other; combine them with a bitwise OR when both are wanted.
    /// </summary>
    public static int MiniGame(bool inReturnMask = false)
    {
        if(inReturnMask)
        {
            if(_miniGameMask == -1)
            {
                _miniGameMask = LayerMask.GetMask("MiniGame");
            }

            return _miniGameMask;
        }

        if(_miniGame == -1)
        {
            _miniGame = LayerMask.NameToLayer("MiniGame");
        }

        return _miniGame;
    }

    private static LayerMask _miniGameMask = -1;


    private static int _miniGameUI = -1;
    public static int MiniGameUI(bool inReturnMask = false)
    {
        if(inReturnMask)
        {
            if(_miniGameUIMask == -1)
            {
                _miniGameUIMask = LayerMask.GetMask("MiniGameUI");
            }

            return _miniGameUIMask;
        }

        if(_miniGameUI == -1)
        {
            _miniGameUI = LayerMask.NameToLayer("MiniGameUI");
        }

        return _miniGameUI;
    }

    private static LayerMask _miniGameUIMask = -1;


    private static int _ui3D = -1;
    /// <summary>
    /// A repeat of the same pattern: a -1 field pair and a method that fills whichever cache the
    /// flag selects.
    /// </summary>
    public static int UI3D(bool inReturnMask = false)
    {
        if(inReturnMask)
        {
            if(_ui3DMask == -1)
            {
                _ui3DMask = LayerMask.GetMask("UI3D");
            }

            return _ui3DMask;
        }

        if(_ui3D == -1)
        {
            _ui3D = LayerMask.NameToLayer("UI3D");
        }

        return _ui3D;
    }

    private static LayerMask _ui3DMask = -1;


    private static int _keyboard = -1;
    public static int Keyboard(bool inReturnMask = false)
    {
        if(inReturnMask)
        {
            if(_keyboardMask == -1)
            {
                _keyboardMask = LayerMask.GetMask("Keyboard");
            }

            return _keyboardMask;
        }

        if(_keyboard == -1)
        {
            _keyboard = LayerMask.NameToLayer("Keyboard");
        }

        return _keyboard;
    }

    private static LayerMask _keyboardMask = -1;


    private static int _cameraCollision = -1;
    public static int CameraCollision(bool inReturnMask = false)
    {
        if(inReturnMask)
        {
            if(_cameraCollisionMask == -1)
            {
                _cameraCollisionMask = LayerMask.GetMask("CameraCollision");
            }

            return _cameraCollisionMask;
        }

        if(_cameraCollision == -1)
        {
            _cameraCollision = LayerMask.NameToLayer("CameraCollision");
        }

        return _cameraCollision;
    }

    private static LayerMask _cameraCollisionMask = -1;


    private static int _uiPopups = -1;
    /// <summary>
    /// Same pattern as above, for the UIPopups layer.
    /// </summary>
    public static int UIPopups(bool inReturnMask = false)
    {
        if(inReturnMask)
        {
            if(_uiPopupsMask == -1)
            {
                _uiPopupsMask = LayerMask.GetMask("UIPopups");
            }

            return _uiPopupsMask;
        }

        if(_uiPopups == -1)
        {
            _uiPopups = LayerMask.NameToLayer("UIPopups");
        }

        return _uiPopups;
    }

    private static LayerMask _uiPopupsMask = -1;

    private static int _worldCollision = -1;
    /// <summary>
    /// To add a layer, copy this block with a new pair of -1 fields and the layer name exactly as
    /// it appears in the project settings. Both fields need the -1 start, because a 0 start would
    /// make the index branch return slot 0 without a lookup.
    /// </summary>
    public static int WorldCollision(bool inReturnMask = false)
    {
        if (inReturnMask)
        {
            if (_worldCollisionMask == -1)
            {
                _worldCollisionMask = LayerMask.GetMask("WorldCollision");
            }

            return _worldCollisionMask;
        }

        if (_worldCollision == -1)
        {
            _worldCollision = LayerMask.NameToLayer("WorldCollision");
        }

        return _worldCollision;
    }

    /// <summary>
    /// Like every mask field here, -1 is only the empty marker. A one-layer mask is never -1
    /// because it has exactly one bit set; even slot 31 gives int.MinValue, not -1.
    /// </summary>
    private static LayerMask _worldCollisionMask = -1;
    #endregion
}
