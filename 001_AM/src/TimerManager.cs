/*
 * Measures play time from a start timestamp taken from Time.time and records it into the save
 * data's achievement record. SetStart sets the start point at once. StartTime sets it on the next
 * Update instead. SavePlayTime and the Calculate methods first write the seconds since that point
 * into the shared elapsedTime field and then read it. The remaining helpers format a count of
 * seconds as hour, minute and second text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimerManager : SingletonMonoBehaviour<TimerManager>
{
    Boolean beingMeasured;
    Text timerText;
    float start = 0.0f;
    float elapsedTime = 0.0f; // 経過時間

    [SerializeField]
    private GameManager _gameManager;


    // Use this for initialization
    void Start()
    {
        // 最初はタイマー動かない。
        beingMeasured = false;
    }


    // Update is called once per frame
    void Update()
    {
        // StartTime only raises this flag, so the start time is taken once, on the next frame, and
        // the flag is cleared. StopTime clears the flag to cancel a pending restart, but it does
        // not freeze elapsed time.
        if (beingMeasured == true)
        {
            start = Time.time;
            beingMeasured = false;
        }
    }
    public void SetStart()
    {
        start = Time.time;
    }

    /// <summary>
    /// プレイ時間を計算
    /// </summary>
    private void CalcelspdTime()
    {
        // Overwrites the shared elapsedTime field, which every caller reads right after calling
        // this method.
        elapsedTime= Time.time - start;
    }

    /// <summary>
    /// プレイ時間を保存
    /// </summary>
    public void SavePlayTime()
    {
        CalcelspdTime();

        //プレイ時間
        Debug.Log("PLAYTIME :" + GetPlayTime(elapsedTime));

        // Reports the seconds since start as the PLAY_TIME condition value. start is then reset,
        // so the next save reports only the time played after this one.
        ACH.UpdateArchiveRecordData_in updateArchiveRecordData_In = new ACH.UpdateArchiveRecordData_in();
        updateArchiveRecordData_In.eCONDITION = ACH.ECONDITION.PLAY_TIME;
        updateArchiveRecordData_In.floatValue = elapsedTime;
        GameManager.Ins.GetSaveData().archiverecord.UpdateArchiveRecordData(updateArchiveRecordData_In);

        //開始時間を更新
        start = Time.time;
    }


    /// <summary>
    /// プレイ時間を測定再開。
    /// </summary>
    public void StartTime()
    {
        beingMeasured = true;
    }

    /// <summary>
    /// プレイ時間を測定終了。
    /// </summary>
    public void StopTime()
    {
        beingMeasured = false;
    }

    /// <summary>
    /// プレイ時間を返す
    /// </summary>
    /// <param name="totalSeconds"></param>
    /// <returns>string 00:00:00</returns>
    public string GetPlayTime(float totalSeconds)
    {
        // Example: 3725.9 seconds gives sec 5, min 2 and hour 1, which is "01:02:05". Hours do not
        // wrap at 24, and values of 100 or more print more digits.
        string sec = Math.Floor(totalSeconds % 60).ToString("00");
        string min = (Math.Floor(totalSeconds / 60) % 60).ToString("00");
        string hour = Math.Floor(totalSeconds / 60 / 60).ToString("00");

        return hour + ":" + min + ":" + sec;
    }


    public string GetPlayTime(DateTime totalSeconds)
    {
        return totalSeconds.ToString("HH:mm:ss");
    }

    /// <summary>
    /// Adds the seconds elapsed since start to TotalTime and subtracts StartTime: a total of 100,
    /// 30 elapsed and a start of 10 give 120.
    /// </summary>
    public float CalculatePlayTime(float StartTime, float TotalTime)
    {
        CalcelspdTime();
        return TotalTime + elapsedTime - StartTime;
    }

    /// <summary>
    /// The DateTime keeps only the time of day, so the HH:mm:ss text wraps at 24 hours. A negative
    /// sum cannot be added to year 1 and throws.
    /// </summary>
    public DateTime CalculatePlayTimeAsDateTime(float startTime, float totalTime)
    {
        CalcelspdTime();

        // TimeSpanに変換（Unity環境で利用可能）
        TimeSpan timeSpan = TimeSpan.FromSeconds(totalTime + elapsedTime - startTime);

        // DateTimeに変換（年、月、日は無視）
        DateTime dateTimeOnly = new DateTime(1, 1, 1) + timeSpan;

        // 表示用の文字列に変換 (時:分:秒)
        string formattedTime = dateTimeOnly.ToString("HH:mm:ss");
        Debug.Log("CalculatePlayTime　Time Only Format: " + formattedTime);

        return dateTimeOnly;
    }

    /// <summary>
    /// float型として時間を格納する
    /// </summary>
    /// <param name="startTime"></param>
    /// <param name="totalTime"></param>
    /// <returns></returns>
    public float CalculatePlayTimeAsDateTimeFloat(float startTime, float totalTime)
    {
        CalcelspdTime();
        return totalTime + elapsedTime - startTime;
    }

    /// <summary>
    /// Textへ反映
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public string CalculatePlayTimeAsDateTimeFloatToText(float time)
    {
        // TimeSpanに変換（Unity環境で利用可能）
        TimeSpan timeSpan = TimeSpan.FromSeconds(time);

        // DateTimeに変換（年、月、日は無視）
        DateTime dateTimeOnly = new DateTime(1, 1, 1) + timeSpan;

        // 表示用の文字列に変換 (時:分:秒)
        string formattedTime = dateTimeOnly.ToString("HH:mm:ss");

        // As in CalculatePlayTimeAsDateTime, only the time of day is shown, so 90000 seconds (25
        // hours) reads "01:00:00".
        return formattedTime;
    }
}
