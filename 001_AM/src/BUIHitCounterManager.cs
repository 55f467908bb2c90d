/*
 * Drives the battle combo panel: it counts hits, adds up damage, and turns the chain, unison and
 * critical badges on or off for each hit. Awake zeroes both totals, fills the three labels from
 * the string table and hides the direct children. UpdateHitcounter makes the panel's CanvasGroup
 * fully opaque, shows the children again and then hides the badges that do not apply. InitCounter
 * fades that same CanvasGroup out over 0.8 seconds, and only then resets the totals and hides the
 * children.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class BUIHitCounterManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _textHitCounter;

    [SerializeField]
    private GameObject _textTotalDamage;

    [SerializeField]
    private GameObject _BUIMagicChain;
    [SerializeField]
    private GameObject _BUIUnisonChain;
    [SerializeField]
    private GameObject _BUICritical;
    [SerializeField]
    private GameObject _BUIMagicChainBase;
    [SerializeField]
    private GameObject _gageImage;

    [SerializeField]
    private TMPro.TextMeshProUGUI _textHitLabel;
    [SerializeField]
    private TMPro.TextMeshProUGUI _textDamageLabel;
    [SerializeField]
    private TMPro.TextMeshProUGUI _textTotal;

    /// <summary>
    /// Hits counted since the last reset; blocked hits are not counted.
    /// </summary>
    private int _hitCount = 0;
    /// <summary>
    /// Running sum of damage from every non-blocked hit since the last reset.
    /// </summary>
    private int _damageCount = 0;

    void Awake()
    {
        _hitCount = 0;
        _damageCount = 0;
        _textHitCounter.GetComponent<TMPro.TextMeshProUGUI>().text = "0";
        _textTotalDamage.GetComponent<TMPro.TextMeshProUGUI>().text = "0";
        SetText();
        // Iterating a Transform visits only its direct children, so nested objects keep their own
        // active state.
        foreach (Transform child in this.gameObject.transform)
        {
            child.gameObject.SetActive(false);
        }
    }
    private void SetText()
    {
        _textDamageLabel.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BDUI_COMBO_01.ToString());
        _textHitLabel.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BDUI_COMBO_02.ToString());
        _textTotal.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BDUI_COMBO_03.ToString());
    }

    public void InitCounter()
    {
        StartCoroutine(CoInitCounter());
    }
    public IEnumerator CoInitCounter()
    {
        // The wait matches the tween length, so the totals reset only once the panel is invisible.
        // Alpha stays at 0 until UpdateHitcounter sets it back to 1.
        gameObject.GetComponent<CanvasGroup>().DOFade(0.0f, 0.8f).SetEase(Ease.InExpo);
        yield return new WaitForSeconds(0.8f);
        _hitCount = 0;
        _damageCount = 0;
        _textHitCounter.GetComponent<TMPro.TextMeshProUGUI>().text = "0";
        _textTotalDamage.GetComponent<TMPro.TextMeshProUGUI>().text = "0";
        foreach (Transform child in this.gameObject.transform)
        {
            child.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Example: with 2 hits and 300 damage, a non-blocked call with damage 150 shows "3" and counts
    /// the total up from 300 to 450 over 0.2 seconds.
    /// </summary>
    public void UpdateHitcounter(int damage, bool chain = false, bool critical = false, bool Unison = false, bool block = false)
    {
        // This undoes the alpha 0 left behind by the CanvasGroup fade.
        this.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;
        foreach (Transform child in this.gameObject.transform)
        {
            child.gameObject.SetActive(true);
        }
        // The critical badge is always hidden first and is turned on again at the end only when
        // critical is true.
        _BUICritical.SetActive(false);
        if (!chain)
        {
            _BUIMagicChain.SetActive(false);
            _BUIMagicChainBase.SetActive(false);
        }
        // The unison badge can stay visible only when chain and Unison are both true.
        if (!Unison || !chain)
        {
            _BUIUnisonChain.SetActive(false);
        }

        // A block clears both numbers and hides the gauge and labels, but leaves _hitCount and
        // _damageCount unchanged.
        if (block)
        {
            _gageImage.SetActive(false);
            _textHitCounter.GetComponent<TMPro.TextMeshProUGUI>().text = "";
            _textTotalDamage.GetComponent<TMPro.TextMeshProUGUI>().text = "";
            _textDamageLabel.gameObject.SetActive(false);
            _textHitLabel.gameObject.SetActive(false);
            _textTotal.gameObject.SetActive(false);
        }
        else
        {
            _gageImage.SetActive(true);
            _textDamageLabel.gameObject.SetActive(true);
            _textHitLabel.gameObject.SetActive(true);
            _textTotal.gameObject.SetActive(true);
            // The old total is kept so DOCounter animates from it instead of from zero.
            int beforeDamage = _damageCount;
            _hitCount++;
            _damageCount += damage;
            _textHitCounter.GetComponent<TMPro.TextMeshProUGUI>().text = _hitCount.ToString();
            _textTotalDamage.GetComponent<TMPro.TextMeshProUGUI>().DOCounter(beforeDamage, _damageCount, 0.2f).SetEase(Ease.OutCirc);
        }

        // With chain only, the magic-chain badge is shown. With chain and Unison, the unison badge
        // replaces it. Without chain, neither branch runs and the hides above stand.
        if (chain && !Unison)
        {
            _BUIMagicChain.SetActive(true);
            _BUIUnisonChain.SetActive(false);

        }
        else if (Unison && chain)
        {
            _BUIMagicChain.SetActive(false);
            _BUIUnisonChain.SetActive(true);

        }
        if (critical)
        {
            _BUICritical.SetActive(true);

        }
    }
}
