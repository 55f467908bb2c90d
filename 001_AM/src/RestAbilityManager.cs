/*
 * Holds the inspector references and per-row state for one ability entry in a rest-screen list:
 * the ability, its crystal costs, the spawned cost objects and its status conditions. Index
 * records the row's position in the scroll list. Awake caches the scene's GameManager together
 * with its lacrima master, system variable master and save data. Later code can then read these
 * without searching the scene again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 能力一覧の 1 行を構築するマネージャー。
/// </summary>
public class RestAbilityManager : MonoBehaviour
{
    // Getボタン
    [SerializeField] private GameObject _buttonGet;
    // Getテキスト
    [SerializeField] private GameObject _textButtonGet;
    // 名前テキスト
    [SerializeField] private GameObject _textName;
    // 説明文テキスト
    [SerializeField] private GameObject _textDescription;
    // 消費天命石一覧パネル
    [SerializeField] private GameObject _panelCost;
    // 消費天命石プレハブ
    [SerializeField] private GameObject _abilityCostPrefab;
    // 決定画像
    [SerializeField] private GameObject _imageCommit;
    // 左ライン画像
    [SerializeField] private GameObject _imageLeftLine;
    // 右ライン画像
    [SerializeField] private GameObject _imageRightLine;
    // 獲得エフェクト
    [SerializeField] private GameObject _getFxPrefab;
    // 取得条件パネル
    [SerializeField] private GameObject _panelCondition;
    // 取得条件ラベルプレハブ
    [SerializeField] private GameObject _statusLabelPrefab;

    private RestManager _restManager = default;
    private int _page = default;
    private ABILITY.Ability _ability = default;
    private List<COMDATA.ELACRIMACOST> _eLACRIMACOSTs = default;
    /// <summary>
    /// Starts as an empty list, unlike the other collections, which stay null until assigned.
    /// </summary>
    private List<GameObject> COSTOBJs = new List<GameObject>();
    private List<ABILITYTABLE.StatusCondition> _statusconditions = default;

    private GameManager _gameManager = default;
    private LA.LacrimaMaster _lacrimaMaster = default;
    private SYS.SystemVariableMaster _systemVariableMaster = default;
    private SaveData _saveData = default;
    private CHAR.CharaData _charaData = default;

    /// <summary>
    /// スクロール要素番号。
    /// </summary>
    public int Index { get; set; } = default;
    private void Awake()
    {
        // Requires an active object named "GameManager" in the scene when Awake runs; otherwise
        // Find returns null and the GetComponent call throws.
        _gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        _lacrimaMaster = _gameManager.lacrimaMaster;
        _systemVariableMaster = _gameManager.systemVariableMaster;
        _saveData = _gameManager.GetSaveData();
    }
}
