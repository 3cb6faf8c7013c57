/*
 * Controls a randomize button and two toggles that choose whether colors, accessories, or both are
 * randomized. MAwake removes the object during a tutorial and deactivates it in one room.
 * Otherwise it loads the toggles from two bits of a user var, or writes the defaults (colors on,
 * accessories off) while a separate bit is unset. Toggle changes stay local until MOnDisable
 * writes back only the bits that changed. Until that separate bit is set, pressing randomize asks
 * for confirmation, and a yes sets the bit.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_LookRandomizer : ManagedBehaviour
{
    #region Vars

    public UIButton buttonRandomize;
    public UIButton buttonColorToggle;
    public UIButton buttonAccessoriesToggle;

    /// <summary>
    /// These are the current toggle choices. The _userVar pair mirrors what was last read from or
    /// written to the user var, so MOnDisable can skip writes that would change nothing.
    /// </summary>
    bool _randomizeAccessories = false;
    bool _randomizeColors = true;

    bool _userVarRandomizeColors;
    bool _userVarRandomizeAccessories;

    public GameObject groupColorsDisabled;
    public GameObject groupAccessoriesDisabled;
    public GameObject groupRandomizeButtonDisabled;

    #endregion

    #region LifeCycle Events

    public override void MAwake()
    {
        base.MAwake();

        if (TutorialManager.instance != null)
        {
            Destroy(gameObject);
        }
        else if (SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "21886") //Virtual Friend room
        {
            gameObject.SetActive(false);
        }
        else
        {
            // Check if log window has been open and read value of bit
            bool hasOpenedLogWindow = UserInfo.Me.GetUserVarBit("20515", 14);
            // While the bit is unset, stored choices are ignored and the defaults matching the
            // field initializers are written over them.
            if (!hasOpenedLogWindow)
            {
                _userVarRandomizeAccessories = false;
                UserInfo.Me.SetUserVar("39887", 1, _userVarRandomizeAccessories);

                _userVarRandomizeColors = true;
                UserInfo.Me.SetUserVar("39887", 0, _userVarRandomizeColors);
            }
            else
            {
                _randomizeAccessories = _userVarRandomizeAccessories = UserInfo.Me.GetUserVarBit("39887", 1);
                _randomizeColors = _userVarRandomizeColors = UserInfo.Me.GetUserVarBit("39887", 0);
            }

            UpdateVis();
        }
    }

    public override void MOnEnable()
    {
        base.MOnEnable();
        // Re-enables the button on every enable. RandomizeAccessories disables it, and that
        // coroutine stops without re-enabling it if the object is deactivated partway through.
        buttonRandomize.isEnabled = true;
    }

    public override void MOnDisable()
    {
        base.MOnDisable();

        if (_randomizeAccessories != _userVarRandomizeAccessories)
        {
            _userVarRandomizeAccessories = _randomizeAccessories;
            UserInfo.Me.SetUserVar("39887", 1, _userVarRandomizeAccessories);
        }

        if (_randomizeColors != _userVarRandomizeColors)
        {
            _userVarRandomizeColors = _randomizeColors;
            UserInfo.Me.SetUserVar("39887", 0, _userVarRandomizeColors);
        }
    }

    #endregion

    #region Ui Events

    public void BtnClicked_ToggleColors()
    {
        _randomizeColors = !_randomizeColors;
        UpdateVis();
    }

    public void BtnClicked_ToggleAccessories()
    {
        _randomizeAccessories = !_randomizeAccessories;
        UpdateVis();
    }

    void UpdateVis()
    {
        SharedUtils.SetActiveUI(groupColorsDisabled, !_randomizeColors);
        SharedUtils.SetActiveUI(groupAccessoriesDisabled, !_randomizeAccessories);
        // The randomize button's disabled overlay shows only when both toggles are off. Randomize
        // still runs in that case, but it only rocks the toggles.
        SharedUtils.SetActiveUI(groupRandomizeButtonDisabled, !_randomizeColors && !_randomizeAccessories);
    }

    public void BtnClicked_Randomize()
    {
        // Check if log window has been open and read value of bit
        bool hasOpenedLogWindow = UserInfo.Me.GetUserVarBit("20515", 14);
        if (!hasOpenedLogWindow)
        {
            string sMessage = string.Empty;
            // The prompt depends on the toggles: one message for colors only, one for accessories
            // only, and a third when both are on or both are off.
            if (_randomizeColors && !_randomizeAccessories)
            {
                sMessage = LocalizationChartData.GetString("39878");
            }
            else if (_randomizeAccessories && !_randomizeColors)
            {
                sMessage = LocalizationChartData.GetString("39877");
            }
            else
	        {
                sMessage = LocalizationChartData.GetString("39033");
	        }

            // Only a yes answer randomizes and sets the bit, so later presses skip the prompt; any
            // other answer does nothing.
            AJPWWindowManager.QueuePopupYesNo(sMessage, string.Empty, (string button) => 
            {
                if (button == "btn_yes")
                {
                    Randomize();
                    UserInfo.Me.SetUserVar("20515", 14, true);
                }
            }, LocalizationChartData.GetString("2550"), LocalizationChartData.GetString("2561"));

        }
        else
        {
            Randomize();
        }
    }

    void Randomize()
    {
        if (_randomizeColors)
        {
            UI_AvatarCustomizer.instance.Randomize();
        }

        if (_randomizeAccessories)
        {
            StartCoroutine(RandomizeAccessories());
        }

        // With nothing selected, DoRock is started on both toggle buttons with opposite angles.
        // Their rotations are reset first, so repeated presses start from rest.
        if (!_randomizeColors && !_randomizeAccessories)
        {
            buttonAccessoriesToggle.transform.localRotation = Quaternion.identity;
            buttonColorToggle.transform.localRotation = Quaternion.identity;

            buttonAccessoriesToggle.transform.DoRock(-40, 0.5f, true);
            buttonColorToggle.transform.DoRock(40, 0.7f, true);
        }
    }

    System.Collections.IEnumerator RandomizeAccessories()
    {
        // The button stays disabled while the clothing randomization runs. That randomization is
        // started on GCR's instance and awaited here.
        buttonRandomize.isEnabled = false;
        yield return GCR.instance.StartCoroutine(UI_AvatarCustomizer.instance.windowClothing.Randomize());
        buttonRandomize.isEnabled = true;
    }
    #endregion
}
