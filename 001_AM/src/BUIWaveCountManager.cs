/*
 * Shows wave progress in battle. Awake and InitCounter both set the three texts to "0" and hide
 * the direct children. UpdateWavecounter shows the children again and writes the current-wave text
 * from BattleManager's next-wave text and the wave total.
 */
using UnityEngine;

public class BUIWaveCountManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _textCurrentWave;

    [SerializeField]
    private GameObject _textAllWave;

    [SerializeField]
    private GameObject _textCurrentTrun;

    private void Awake()
    {
        _textCurrentWave.GetComponent<TMPro.TextMeshProUGUI>().text = "0";
        _textAllWave.GetComponent<TMPro.TextMeshProUGUI>().text = "0";
        _textCurrentTrun.GetComponent<TMPro.TextMeshProUGUI>().text = "0";

        foreach (Transform child in this.gameObject.transform)
        {
            child.gameObject.SetActive(false);
        }
    }

    public void InitCounter()
    {
        _textCurrentWave.GetComponent<TMPro.TextMeshProUGUI>().text = "0";
        _textAllWave.GetComponent<TMPro.TextMeshProUGUI>().text = "0";
        _textCurrentTrun.GetComponent<TMPro.TextMeshProUGUI>().text = "0";

        foreach (Transform child in this.gameObject.transform)
        {
            child.gameObject.SetActive(false);
        }
    }


    public void UpdateWavecounter(int allwave, int currentwave, int Trun)
    {
        foreach (Transform child in this.gameObject.transform)
        {
            child.gameObject.SetActive(true);
        }
        // With allwave 5 the text becomes the result of GetNextWaveText(0) followed by "/5". This
        // call touches only the current-wave text.
        _textCurrentWave.GetComponent<TMPro.TextMeshProUGUI>().text = SingletonMonoBehaviour<BattleManager>.Ins.GetNextWaveText(0) + "/" + allwave.ToString();
    }
}
