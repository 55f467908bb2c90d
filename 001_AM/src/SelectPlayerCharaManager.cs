/*
 * Shows the body image of the CH_None character in the selected-character canvas.
 */
using UnityEngine;
using System.Linq;
using CHAR;

/// <summary>
/// ダンジョン攻略要素のプレイヤー選択
/// </summary>
public class SelectPlayerCharaManager : MonoBehaviour
{
    [SerializeField]
    private CharaMaster _charaMaster;

    [SerializeField]
    private GameObject _imageCharaPrefab;
    private GameObject _selectChara;

    [SerializeField]
    private GameObject _canvasSelectedChara;

    void Awake()
    {
        // SetParent keeps the world transform, so the position and scale are reset to centre the
        // image inside the canvas.
        _selectChara = GameObject.Instantiate(_imageCharaPrefab);
        _selectChara.transform.SetParent(_canvasSelectedChara.transform);
        _selectChara.transform.localPosition = new Vector3(0f, 0f, 0f);
        _selectChara.transform.localScale = new Vector3(1f, 1f, 1f);

        // First throws if the master has no CH_None entry.
        _selectChara.GetComponent<UnityEngine.UI.Image>().sprite = _charaMaster.Charas.First(obj => obj.ID == ECHARAID.CH_None).IMGBODY;
    }
}
