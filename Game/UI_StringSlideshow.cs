/*
 * Cycles a UILabel through a list of localization keys. Setup shows the first key and, when there
 * are more, starts a countdown. When MUpdate runs the countdown out, the label fades out, Next
 * advances with wraparound, and the label fades and bounces back in. The fade-in's completion
 * restarts the timer, so each string stays for timePerLabel plus 1 to 2.5 seconds.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_StringSlideshow : ManagedBehaviour
{
    private List<string> _stringList = new List<string>();
    private UILabel _label;
    public float timePerLabel = 2f;
    private int _currentIndex = 0;
    float _timer = -1f;
    float _tweenSpeed = 0.25f;

    public void Setup(List<string> inList)
    {
        // The list must hold at least one key, since inList[0] is read at once.
        _stringList = inList;
        _label = GetComponentInChildren<UILabel>();
        _label.text = LocalizationChartData.GetString(inList[0]);

        if(inList.Count > 1)
        {
            SetTimer();
        }
    }

    public override void MUpdate()
    {
        base.MUpdate();

        // _label stays null until Setup runs, so nothing happens before then.
        if(_stringList.Count == 1 || _label == null)
            return;

        if(_timer >= 0f)
        {
            _timer -= Time.deltaTime;

            // Fires once as the timer crosses zero. The timer stays negative through the fade, so
            // no second transition starts until ResetTimer.
            if(_timer <= 0f)
            {    
                TransitionOut();
            }
        }
    }

    private void Next()
    {
        if(_currentIndex + 1 >= _stringList.Count)
        {
            _currentIndex = 0;
        }
        else
        {
            _currentIndex += 1;
        }

        _label.text = LocalizationChartData.GetString(_stringList[_currentIndex]);
        TransitionIn();
    }

    private void TransitionOut()
    {
        _label.DOFade(0f, _tweenSpeed).OnComplete(Next);
    }

    private void TransitionIn()
    {
        // The label starts at half height, and DOScaleY restores it over the same time as the
        // fade.
        _label.transform.localScale = new Vector3(1f, 0.5f, 1f);
        _label.DOFade(1f, _tweenSpeed).OnComplete(ResetTimer);
        _label.transform.DOScaleY(1f, _tweenSpeed).SetEase(Ease.InOutBounce);
    }

    private void ResetTimer()
    {
        SetTimer(true);
    }

    private void SetTimer(bool inAddRandomDelay = true)
    {
        // Reseeds the shared UnityEngine.Random state from the clock's millisecond on every call.
        UnityEngine.Random.InitState(System.DateTime.Now.Millisecond);

        float randomDelay = 0f;

        if(inAddRandomDelay)
        {
            randomDelay = UnityEngine.Random.Range(1f, 2.5f);
        }

        // Example: timePerLabel 2 with the random delay gives a wait of 3 to 4.5 seconds. Setup's
        // call also adds the delay, because the parameter defaults to true.
        _timer = timePerLabel + randomDelay;
    }
}
