/*
 * Drives the overhead HUD above a player: the name badge, a chat bubble filled from a text input,
 * and an emote bubble that times out. Each update counts down the emote timer only while the emote
 * bubble is visible, and sets the panel depth from the distance to the player camera.
 * EnableChatBubble and Emote reset their tweens, so repeated messages or emotes replay from the
 * start.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_PlayerHUD : ManagedBehaviour
{
    public GameObject m_player;
    public GameObject m_chatBubble;
    public GameObject m_nameBadge;
    public GameObject m_emoticonBubble;

    public GameObject m_chatInputPC;

    public UISprite m_emoteIcon;

    public TweenAlpha m_chatBGSpriteTween;
    public TweenAlpha m_chatLabelTween;
    public TweenAlpha m_chatBubbleTimerTween;

    public TweenScale m_chatButtonTweenIn;
    public TweenScale m_emoteTweenIn;
    public TweenScale m_emoteTweenOut;

    public float m_chatBubbleTimer;
    float m_chatBubbleTime;

    public float m_emoteTime;
    float m_emoteTimer;

    public UILabel m_chatBubbleLabel;
    public UILabel m_characterName;

    public UIInput m_userInput;

    public UIPanel m_playerPanel;

    public string m_message;

    public Transform m_playerPanelAttachment;

    public override void MStart()
    {
        base.MStart();

        m_nameBadge.SetActive(true);        
        m_emoteTimer = m_emoteTime;
        m_message = m_userInput.ToString();
        m_chatBubbleTimerTween.duration = m_chatBubbleTimer;
    }

    public override void MUpdate()
    {
        base.MUpdate();
        // After each expiry the timer is reset to m_emoteTime, so with a positive m_emoteTime this
        // block runs every frame. Example: with 3, the bubble shows for 3 seconds of visible
        // frames before the out tween plays.
        if (m_emoteTimer > 0)
        {
            if (m_emoticonBubble.activeSelf)
                m_emoteTimer -= Time.deltaTime;

            if (m_emoteTimer <= 0)
            {
                // The out tween is given a method name to call when it finishes, and the timer is
                // reset right away so the next emote gets a full period.
                m_emoteTweenOut.callWhenFinished = "DisableEmote";
                m_emoteTweenOut.Play(true);
                m_emoteTimer = m_emoteTime;
            }
            
        }

        float dist = Vector3.Distance(PlayerCamera.instance.CachedCamera.transform.position, m_player.transform.position);

        // Farther players get a lower depth, so nearer HUDs draw on top. A player 12.4 units away
        // rounds to 12 and gets depth -12.
        m_playerPanel.depth = Mathf.RoundToInt(dist) * -1;
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
    }


    public void EnableChatBubble()
    {
        m_chatInputPC.SetActive(false);
        m_userInput.isSelected = false;
        // Toggling an already active bubble off and on re-runs its enable handling, so a new
        // message replays the bubble's appearance.
        if (m_chatBubble.activeSelf)
        {
            m_chatBubble.SetActive(false);
            m_chatBubble.SetActive(true);

            m_chatBubbleLabel.text = m_userInput.value;
            // The input is cleared only after its text has been copied into the bubble.
            m_userInput.value = string.Empty;

            m_chatButtonTweenIn.ResetToBeginning();
            m_chatButtonTweenIn.Play(true);

            m_chatBubbleTimerTween.ResetToBeginning();
            m_chatBubbleTimerTween.Play(true);           

            m_chatBubble.SetActive(true);

            m_chatBGSpriteTween.ResetToBeginning();
            // On this path, the background and label fade tweens are reset and then disabled, so
            // they stay at their starting values.
            m_chatBGSpriteTween.enabled = false;

            m_chatLabelTween.ResetToBeginning();
            m_chatLabelTween.enabled = false;
        }
        else
        {
            m_chatBubble.SetActive(true);

            m_chatBubbleLabel.text = m_userInput.value;
            m_userInput.value = string.Empty;

            m_chatButtonTweenIn.ResetToBeginning();
            m_chatButtonTweenIn.Play(true);

            m_chatBubbleTimerTween.ResetToBeginning();
            m_chatBubbleTimerTween.Play(true);

            m_chatBGSpriteTween.ResetToBeginning();
            m_chatLabelTween.ResetToBeginning();
        }
    }
    public void DisableChatBubble()
    {
        m_chatBubble.SetActive(false);
    }

    public void Emote()
    {
        m_emoteTweenIn.callWhenFinished = null;

        m_emoteTweenIn.ResetToBeginning();
        // Both tweens are reset so that an emote sent during fade-out starts from the beginning.
        m_emoteTweenOut.ResetToBeginning();
        m_emoteTweenIn.Play(true);
        if (!m_emoticonBubble.activeSelf)
        {
            m_emoticonBubble.SetActive(true);
        }
        else
        {
            // The countdown is not reset here, so a second emote sent while one is showing uses
            // the first emote's remaining time.
            m_emoticonBubble.SetActive(false);
            m_emoticonBubble.SetActive(true);
        }
    }

    public void DisabelEmote()
    {
        m_emoticonBubble.SetActive(false);
    }

    public void UpdateCharacterName(string inName)
    {
        m_characterName.text = inName;
    }
}
