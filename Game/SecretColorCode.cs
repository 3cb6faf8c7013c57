/*
 * Recognises a secret sequence of button indices fed in one tap at a time through CodeComplete,
 * optionally within a time limit that UpdateTimer enforces when called each frame. Linear codes
 * must start at the first entry, while shape codes may start at any entry and must wrap back to
 * their start.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SecretColorCode
{
    [RootSelectorCompact("Secret Color", "ColorChartData", inFieldName="colorDefId", inAllowCreate = false)]
    public string colorDefId;
    public bool codeIsShape;
    public float timeToComplete;
    public List<int> code;
    
    private float _timer;
    private bool _trackingCode;
    private int _currentIndex;
    private int _count;

    //returns true if the code just completed (this happens 1 time)
    public bool CodeComplete(int inNextButtonIndex)
    {
        // For code [2,5,7], taps 2,5,7 give counts 1,2,3 and the third returns true; as a shape,
        // taps 5,7,2,5 reach count 4 (Count+1) and return true.
        bool codeComplete = false;

        //code has started
        if (_trackingCode)
        {
            int nextIndex = (_currentIndex + 1) % code.Count;

            // A wrong tap resets tracking without treating that tap as a new start, so it returns
            // false and the following tap must begin again.
            if (code[nextIndex] == inNextButtonIndex)
            {
                _currentIndex = nextIndex;
                ++_count;

                if (codeIsShape)
                {
                    codeComplete = _count == code.Count + 1;//shapes always return to the first tap of the sequence
                }
                else
                {
                    codeComplete = _count == code.Count;
                }
            }
            else
            {
                ResetCodeTracking();
            }
        }
        //starting a potential code sequence
        else
        {
            if (codeIsShape)//valid codes can start anywhere within a shape
            {
                // With repeated values, tracking starts at the first matching position.
                for (int i = 0; i < code.Count; ++i)
                {
                    if (inNextButtonIndex == code[i])
                    {
                        StartCodeTracking(i);
                        break;
                    }
                }
            }
            else if (inNextButtonIndex == code[0])//valid codes can only from from the start
            {
                StartCodeTracking(0);
            }
        }

        return codeComplete;
    }

    public void UpdateTimer()
    {
        // The limit runs from the first tap of the attempt, not the latest one, and a limit of
        // zero or less means no limit.
        if (_trackingCode && timeToComplete > 0)
        {
            _timer += Time.deltaTime;

            if (_timer >= timeToComplete)
            {
                ResetCodeTracking();
            }
        }
    }

    public void ResetCodeTracking()
    {
        _trackingCode = false;
        _timer = 0;
        _currentIndex = -1;
        _count = 0;
    }

    void StartCodeTracking(int inStartIndex)
    {
        _trackingCode = true;
        _currentIndex = inStartIndex;
        _timer = 0;
        _count = 1;
    }
}
