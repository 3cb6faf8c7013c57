/*
 * Shows a loader that fills over levelLoadTime seconds after Open, then starts loading levelID
 * through RoomManager and plays the closing tween, which deactivates the button when it finishes.
 */
using UnityEngine;

[ ManagedBehaviourManager("AJPWWindowManager") ]
public class UI_ButtonLoadLevel : ManagedBehaviour
{
    [HideInInspector]
    public string levelID;
    private EventDelegate _tweenEvent;
    private UITweener _buttonTween;

    public GameObject button;
    public UISprite spriteLoader;
    /// <summary>
    /// Negative means idle; Open sets 0 and Close sets -1.
    /// </summary>
    private float levelLoadTimer = -1f;
    private float levelLoadTime = 1.5f;

    public override void MAwake()
    {
        base.MAwake();

        _buttonTween = button.GetComponent<UITweener>();
        _tweenEvent = new EventDelegate(this, "DisableButton");
    }

    public override void MUpdate()
    {
        base.MUpdate();

        if (spriteLoader != null)
        {
            // Fill is the timer divided by the total time, so 0.75 s of 1.5 s gives 0.5.
            float a = levelLoadTimer / levelLoadTime;
        
            spriteLoader.fillAmount = a;
            
            // The timer counts only from 0 up to levelLoadTime. On the first frame it reaches 1.5,
            // the level loads and Close sets it back to -1, so each Open starts one load.
            if(levelLoadTimer >= 0 && levelLoadTimer <= levelLoadTime)
            {
                levelLoadTimer += Time.deltaTime;

                if(levelLoadTimer >= levelLoadTime)
                {
                    OnClick();
                    Close();
                }
            }
        }
    }

    public void OnClick()
    {
        GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel(levelID));
    }

    public void Open()
    {
        // Clearing the finish handlers stops a DisableButton added by an earlier Close from hiding
        // the button after it reopens.
        _buttonTween.onFinished.RemoveRange(0,_buttonTween.onFinished.Count);
        UIUtils.PlayTweenGroup(gameObject, 1, true);
        levelLoadTimer = 0f;
    }

    public void Close()
    {
        // The button is deactivated only when the closing tween finishes.
        _buttonTween.onFinished.Add(_tweenEvent);
        UIUtils.PlayTweenGroup(gameObject, 2, true);
        levelLoadTimer = -1f;
    }

    private void DisableButton()
    {
        SharedUtils.SetActiveUI(gameObject, false);
    }

}
