/*
 * A prize slot on the daily spin wheel. On each enable it caches the first child sprite and label,
 * sets the sprite's size to 130, and writes the amount text for its reward.
 */
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_DailySpin_Slot : ManagedBehaviour
{
    [RootSelector("Prize Chest ID", "PrizeChestChartData", false, false)]
    public string prizeChestDefID;
    public UI_Window_DailySpin.EDailySpinRewards reward;


    UISprite _sprite;
    UILabel _label;

    /// <summary>
    /// Null until MOnEnable has run.
    /// </summary>
    public UILabel label { get { return _label; } }

    public override void MOnEnable()
    {
        _sprite = gameObject.GetComponentInChildren<UISprite>();
        _label = gameObject.GetComponentInChildren<UILabel>();

        SharedUtils.SetWidgetSize(_sprite, 130);

        if (_label != null)
        {
            SetLabel();
        }        
    }

    private void SetLabel ()
    {
        // Rewards not listed here leave the label text unchanged.
        switch (reward)
        {
            case UI_Window_DailySpin.EDailySpinRewards.GemPileSmall:
                _label.text = "25";
                break;
            case UI_Window_DailySpin.EDailySpinRewards.GemPileLarge:
                _label.text = "50";
                break;
            case UI_Window_DailySpin.EDailySpinRewards.GemBagSmall:
                _label.text = "75";
                break;
            case UI_Window_DailySpin.EDailySpinRewards.GemBagLarge:
                _label.text = "100";
                break;
            case UI_Window_DailySpin.EDailySpinRewards.GemJackpot:
                _label.text = "500";
                break;
            case UI_Window_DailySpin.EDailySpinRewards.TreasureChest:
                _label.text = "1";
                break;
        }
    }
}
