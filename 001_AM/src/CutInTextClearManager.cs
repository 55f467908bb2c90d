/*
 * Shows a clear banner that slides across the screen. The panel stays hidden from Awake until
 * SetStart sets the text, puts the background and text off screen at x 1500 and starts CoMove.
 * CoMove slides the background to 0 and then the text, and may spawn a particle effect. The caller
 * must start Away, which slides both out to -1500 three times faster and then destroys this
 * GameObject.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CutInTextClearManager : MonoBehaviour
{
    [SerializeField] float _durationBG = 0.5f;
    [SerializeField] float _durationText = 0.5f;
    [SerializeField] float _duration_A = 0.5f ;
    [SerializeField] float _duration_B = 0.5f;
    [SerializeField] float _duration_C = 1.0f;
    [SerializeField] GameObject _imagePanel;
    [SerializeField] GameObject _imageBG;
    [SerializeField] GameObject _imageLogo;
    [SerializeField] GameObject _Text;
    [SerializeField] float _adjustTextY;
    [SerializeField] Vector3 _fxAdjust = new Vector2(-80, -50);
    [SerializeField] Ease _easeBG_In;
    [SerializeField] Ease _easeText_In;
    [SerializeField] Ease _easeBG_Out;
    [SerializeField] Ease _easeText_Out;
    [SerializeField] GameObject _fxPrefab;
    [SerializeField] float _fxDuration;

	void Awake()
    {
        _imagePanel.SetActive(false);
    }

    public void SetStart(string text)
    {
        _Text.GetComponent<TextMeshProUGUI>().text = text;
        _imageBG.transform.localPosition = new Vector2(1500.0f, 0);
        _Text.transform.localPosition = new Vector2(1500.0f, _adjustTextY);
        _imagePanel.SetActive(true);
        StartCoroutine(CoMove());
    }

    private IEnumerator CoMove()
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_adv_zoomin);
        _imageBG.transform.DOLocalMoveX(0.0f, _durationBG).SetEase(_easeBG_In);

        // 横流し中
        yield return new WaitForSeconds(_duration_A);
        // The text starts moving _duration_A seconds after the background, so it trails behind it.
        _Text.transform.DOLocalMoveX(0.0f, _durationText).SetEase(_easeText_In);

        // テキスト横流し中
        if (_fxPrefab != null && SingletonMonoBehaviour<GameManager>.Ins.GetScreenDungeon() != null)
        {
            GameObject effect = GameObject.Instantiate(_fxPrefab);
            effect.transform.SetParent(SingletonMonoBehaviour<GameManager>.Ins.GetScreenDungeon().transform);
            effect.transform.localPosition = _fxAdjust;
            effect.GetComponent<ParticleSystem>().Play();
        }
    }


    public IEnumerator Away()
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_adv_zoomout);
        _imageBG.transform.DOLocalMoveX(-1500.0f, _durationBG / 3).SetEase(_easeBG_Out);

        yield return new WaitForSeconds(_duration_A / 3);
        _Text.transform.DOLocalMoveX(-1500.0f, _durationText / 3).SetEase(_easeText_Out);

        // After _duration_C the whole object is destroyed, so each instance shows its banner once.
        yield return new WaitForSeconds(_duration_C);
        Destroy(this.gameObject);
    }
}
