/*
 * Lets a window show either standard or custom text inputs. On awake it records whether the custom
 * keyboard is available and collects both input types. Each enable shows one type and hides the
 * other.
 */
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class KeyboardSwitcher : ManagedBehaviour
{
    private UIInput[] _foundInputs;
    private UIInputAJ[] _foundAJInputs;
    private bool _useCustomKeyboard;

    //=========== EVENTS ==========================
    public override void MAwake()
    {
        base.MAwake();
        _useCustomKeyboard = KeyboardManager.CustomKeyboardAvailable;
        // Passing true includes inactive children, so inputs hidden on an earlier enable are still
        // found.
        _foundInputs = gameObject.GetComponentsInChildren<UIInput>(true);
        _foundAJInputs = gameObject.GetComponentsInChildren<UIInputAJ>(true);
    }

    public override void MOnEnable()
    {
        base.MOnEnable();

        for (int i = 0; i < _foundInputs.Length; i++)
        {
            SharedUtils.SetActiveUI(_foundInputs[i].gameObject, !_useCustomKeyboard);
        }

        for (int i = 0; i < _foundAJInputs.Length; i++)
        {
            SharedUtils.SetActiveUI(_foundAJInputs[i].gameObject, _useCustomKeyboard);
        }
    }
}
