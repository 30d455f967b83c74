/*
 * Counts a time down once per frame, shows it as minutes and seconds in a text field, and calls a
 * callback when it reaches zero. Init starts the coroutine, and StopCounter halts it without
 * calling the callback. ShowCounter and HideCounter only change the text and toggle its
 * visibility.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CountdownTimer : MonoBehaviour
{
    [SerializeField] private float mTimeRemaining = 10;
 
    [SerializeField] private TextMeshProUGUI m_TimeText;
    
    private bool mTimerIsRunning;

    private Coroutine mCounterRoutine;

    private System.Action OnCompleteCallback;

    public void ShowCounter()
    {
        m_TimeText.text = "01:00";
        m_TimeText.gameObject.SetActive(true);
    }

    public void HideCounter()
    {
        m_TimeText.text = "";
        m_TimeText.gameObject.SetActive(false);
    }

    public void Init(float time, System.Action onCompleteCallback)
    {
        // Calling Init again stops any countdown already running before starting a new one.
        OnCompleteCallback = null;
        OnCompleteCallback = onCompleteCallback;
        mTimeRemaining = time;
        mTimerIsRunning = true;

        if (mCounterRoutine != null) StopCoroutine(mCounterRoutine);
        mCounterRoutine = StartCoroutine(_Init());
    }

    IEnumerator _Init()
    {
        while (mTimerIsRunning)
        {
            if (mTimeRemaining > 0)
            {
                // The countdown uses scaled Time.deltaTime, so it slows or halts with
                // Time.timeScale.
                mTimeRemaining -= Time.deltaTime;
                DisplayTime(mTimeRemaining);
            }
            else
            {
                // A starting time of zero or less ends on the first frame: the callback runs, the
                // text shows 00:00 and the loop exits.
                Debug.Log("Time has run out!");
                OnCompleteCallback?.Invoke();
                m_TimeText.text = "00:00";
                mTimeRemaining = 0;
                mTimerIsRunning = false;
            }

            yield return null;
        }

        yield return null;
    }

    public void StopCounter()
    {
        mTimerIsRunning = false;
        // Stops the running coroutine through its stored handle.
        if (mCounterRoutine != null) StopCoroutine(mCounterRoutine);
        mCounterRoutine = null;
    }

    void DisplayTime(float timeToDisplay)
    {
        // Adding one second rounds the shown value up: 59.3 seconds left becomes 60.3 and shows
        // 01:00, and 0.4 left shows 00:01.
        timeToDisplay += 1;
        float minutes = Mathf.FloorToInt(timeToDisplay / 60);
        float seconds = Mathf.FloorToInt(timeToDisplay % 60);
        m_TimeText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
    }
}
