using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// The lacrima panel: shows how many LIFE lacrima the party holds, and applies every gain and
/// cost to the save data (held between 0 and 9999), counting the shown number up or down to the
/// new value with the change popped beside it.
/// </summary>
public class BDUILacrimaManager : SingletonMonoBehaviour<BDUILacrimaManager>
{
    private const int MaxLacrima = 9999;

    [SerializeField] private TextMeshProUGUI _textLacrimaNum;
    /// <summary>
    /// "+n" or "-n" for the last change; hidden when the count is done.
    /// </summary>
    [SerializeField] private TextMeshProUGUI _textChangeNum;
    [SerializeField] private Color _colorIncrement = Color.white;
    [SerializeField] private Color _colorDecrement = Color.red;

    private int _viewNumber;
    private Coroutine _countCoroutine;

    /// <summary>
    /// Shows the held number as it is, with no count.
    /// </summary>
    public void Init()
    {
        StopCount();
        _viewNumber = GetLifeLacrima().Number;
        _textLacrimaNum.text = _viewNumber.ToString();
        _textChangeNum.gameObject.SetActive(false);
    }

    /// <summary>
    /// Adds lacrimaData.Number (negative for a cost) to the held lacrima of its ID. A gain also
    /// raises the total ever obtained. INCREMENT plays the get sound, DECREMENT and ABILITY the
    /// crush sound.
    /// </summary>
    public void GetLacrima(LacrimaData lacrimaData, EFFECTTYPE eFFECTTYPE = EFFECTTYPE.INCREMENT)
    {
        var saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
        var held = saveData.lacrimaDatas.Find(ld => ld.eLACRIMAID == lacrimaData.eLACRIMAID);
        if (held == null)
        {
            held = new LacrimaData();
            held.eLACRIMAID = lacrimaData.eLACRIMAID;
            saveData.lacrimaDatas.Add(held);
        }

        int before = held.Number;
        held.Number = Mathf.Clamp(held.Number + lacrimaData.Number, 0, MaxLacrima);
        int change = held.Number - before;
        if (change > 0)
        {
            held.TotalLacrimaNum += change;
        }

        switch (eFFECTTYPE)
        {
            case EFFECTTYPE.INCREMENT:
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.LACRIMA_GET);
                break;
            case EFFECTTYPE.DECREMENT:
            case EFFECTTYPE.ABILITY:
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.LACRYMA_CRUSH);
                break;
        }

        if (held.eLACRIMAID != LA.ELACRIMAID.LIFE)
        {
            return;
        }
        _textChangeNum.text = (change >= 0 ? "+" : "") + change.ToString();
        _textChangeNum.color = change >= 0 ? _colorIncrement : _colorDecrement;
        _textChangeNum.gameObject.SetActive(true);
        StopCount();
        _countCoroutine = StartCoroutine(CoCount(held.Number));
    }

    /// <summary>
    /// Empties every held lacrima (the end of a dungeon); totalFlg also empties the totals ever
    /// obtained.
    /// </summary>
    public void ClearLacrima(bool totalFlg)
    {
        foreach (var lacrimaData in SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().lacrimaDatas)
        {
            lacrimaData.Number = 0;
            if (totalFlg)
            {
                lacrimaData.TotalLacrimaNum = 0;
            }
        }
        Init();
    }

    private LacrimaData GetLifeLacrima()
    {
        var held = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().lacrimaDatas.Find(ld => ld.eLACRIMAID == LA.ELACRIMAID.LIFE);
        return held ?? new LacrimaData();
    }

    /// <summary>
    /// Counts the shown number to goal over the master's CountWaiteTime.
    /// </summary>
    private IEnumerator CoCount(int goal)
    {
        float duration = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBDUI.BDUILacrimaVariable.CountWaiteTime;
        int start = _viewNumber;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            _viewNumber = Mathf.RoundToInt(Mathf.Lerp(start, goal, elapsed / duration));
            _textLacrimaNum.text = _viewNumber.ToString();
            yield return null;
        }
        _viewNumber = goal;
        _textLacrimaNum.text = _viewNumber.ToString();
        _textChangeNum.gameObject.SetActive(false);
        _countCoroutine = null;
    }

    private void StopCount()
    {
        if (_countCoroutine != null)
        {
            StopCoroutine(_countCoroutine);
            _countCoroutine = null;
        }
    }
}
