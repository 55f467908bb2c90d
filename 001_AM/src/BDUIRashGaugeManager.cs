using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The time gauge of a rush: empties over the rush's time limit and reports the timeout once.
/// </summary>
public class BDUIRashGaugeManager : MonoBehaviour
{
    [SerializeField] private Image _imageGauge;

    private float _startTime;
    private float _limit;
    private Action _timeOutAction;
    private bool _runningFlg;

    /// <summary>
    /// Starts the gauge full at startTime (Time.time); after limit seconds timeOutAction runs.
    /// </summary>
    public void Init(float startTime, float limit, Action timeOutAction)
    {
        _startTime = startTime;
        _limit = limit;
        _timeOutAction = timeOutAction;
        _imageGauge.fillAmount = 1f;
        _runningFlg = true;
    }

    void Update()
    {
        if (!_runningFlg)
        {
            return;
        }
        float elapsed = Time.time - _startTime;
        _imageGauge.fillAmount = _limit > 0f ? 1f - elapsed / _limit : 0f;
        if (elapsed >= _limit)
        {
            _runningFlg = false;
            _timeOutAction?.Invoke();
        }
    }
}
