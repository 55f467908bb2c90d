using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A cut-in banner: the background slides in from the right, the text follows, both stop for a
/// while and leave to the left; then the banner destroys itself. A banner set up to stay (or
/// started without auto) waits for Away.
/// </summary>
public class CutInTextManager : MonoBehaviour
{
    [SerializeField] GameObject _imagePanel;
    [SerializeField] GameObject _imageBG;
    [SerializeField] GameObject _imageLogo;
    [SerializeField] GameObject _Text;
    [SerializeField] float _adjustTextY;

    /// <summary>
    /// Timings of a banner started from a plain text.
    /// </summary>
    [SerializeField] float _durationBG = 0.5f;
    [SerializeField] float _durationText = 0.5f;
    [SerializeField] float _durationStop = 1.5f;
    [SerializeField] float _durationDestroy = 1.0f;
    [SerializeField] Ease _easeBG_In = Ease.InQuad;
    [SerializeField] Ease _easeText_In = Ease.OutCubic;
    [SerializeField] Ease _easeBG_Out = Ease.OutQuint;
    [SerializeField] Ease _easeText_Out = Ease.OutQuint;

    void Awake()
    {
        _imagePanel.SetActive(false);
    }

    /// <summary>
    /// A banner of text; with auto it leaves by itself.
    /// </summary>
    public void SetStart(string text, bool auto = true)
    {
        _Text.GetComponent<TextMeshProUGUI>().text = text;
        _imageLogo.SetActive(false);
        StartCoroutine(CoMove(auto));
    }

    /// <summary>
    /// A banner as set in cutInText: its text (or msg when given), background, colours, logo,
    /// sounds, effect and timings. STAY_TEXT banners stay until Away.
    /// </summary>
    public void SetStart(CUT.CutInText cutInText, string msg = null)
    {
        _durationBG = cutInText.BG_DURATION;
        _durationText = cutInText.TEXT_DURATION;
        _durationStop = cutInText.STOP_DURATION;
        _durationDestroy = cutInText.DESTROY_DURATION;
        _easeBG_In = cutInText.BG_START_EASE;
        _easeText_In = cutInText.TEXT_START_EASE;
        _easeBG_Out = cutInText.BG_END_EASE;
        _easeText_Out = cutInText.TEXT_END_EASE;

        var text = _Text.GetComponent<TextMeshProUGUI>();
        text.text = msg ?? SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, cutInText.CUTINTEXT);
        text.color = cutInText.FONT_COLOR;
        if (cutInText.BG != null)
        {
            _imageBG.GetComponent<Image>().sprite = cutInText.BG;
        }
        _imageBG.GetComponent<Image>().color = cutInText.COLOR;
        _imageLogo.SetActive(cutInText.LOGO);

        if (cutInText.SEs != null)
        {
            foreach (var se in cutInText.SEs)
            {
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(se);
            }
        }
        var fx = SingletonMonoBehaviour<GameManager>.Ins.cutFxMaster.CFXs.Find(f => f.ID == cutInText.FX);
        if (fx != null && fx.FXOBJ != null)
        {
            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(fx.FXOBJ, transform);
        }

        StartCoroutine(CoMove(!cutInText.STAY_TEXT));
    }

    private IEnumerator CoMove(bool auto)
    {
        _imageBG.transform.localPosition = new Vector2(1500.0f, 0);
        _Text.transform.localPosition = new Vector2(1500.0f, _adjustTextY);
        _imagePanel.SetActive(true);

        _imageBG.transform.DOLocalMoveX(0.0f, _durationBG).SetEase(_easeBG_In);
        yield return new WaitForSeconds(_durationBG);
        _Text.transform.DOLocalMoveX(0.0f, _durationText).SetEase(_easeText_In);

        if (!auto)
        {
            yield break;
        }
        yield return new WaitForSeconds(_durationText + _durationStop);
        yield return Away();
    }

    /// <summary>
    /// Must run as a coroutine: the banner leaves to the left and is destroyed after the destroy
    /// wait.
    /// </summary>
    public IEnumerator Away()
    {
        _imageBG.transform.DOLocalMoveX(-1500.0f, _durationBG).SetEase(_easeBG_Out);
        _Text.transform.DOLocalMoveX(-1500.0f, _durationText).SetEase(_easeText_Out);

        yield return new WaitForSeconds(_durationDestroy);
        Destroy(this.gameObject);
    }
}
