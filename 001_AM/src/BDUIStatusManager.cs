/*
 * Drives one character's battle status panel. Init binds a CHAR.CharaData and draws its face, HP,
 * MP, stats and block once. After that, Update polls the data each frame and redraws only the
 * parts that differ from the private snapshot fields. HP changes animate through the HPTween
 * coroutine, MP is redrawn through BDUIMpManager, block runs through a counting tween, and
 * buff/debuff icons are rebuilt from scratch whenever their count changes. The remaining public
 * methods let other battle code play particle effects, spawn floating text, recolor the face,
 * preview planned MP costs and reach child objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DamageNumbersPro;
using DG.Tweening;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class BDUIStatusManager : MonoBehaviour
{
    [SerializeField] private GameObject _uiName = null;
    [SerializeField] private GameObject _uiCurrentHp = null;
    [SerializeField] private GameObject _uiMaxHp = null;
    [SerializeField] private GameObject _uiCurrentMp = null;
    [SerializeField] private GameObject _uiMpGain = null;
    [SerializeField] private GameObject _mpPopPos = null;
    [SerializeField] private GameObject _hpPopPos = null;
    [SerializeField] private GameObject _canvasStatusDetail = null;

    [SerializeField] private GameObject _uiCurrentAtk = null;
    [SerializeField] private GameObject _uiCurrentDef = null;
    [SerializeField] private GameObject _uiCurrentSpd = null;
    [SerializeField] private GameObject _uiCurrentLuc = null;
    [SerializeField] private GameObject _imageUiFace = null;

    [SerializeField] private GameObject _imageUiFace_shadow_A = null;
    [SerializeField] private GameObject _imageUiFace_shadow_B = null;
    [SerializeField] private GameObject _imageUiFaceMask = null;
    
    public GameObject uiSelect = null;
    [SerializeField] private GameObject _baffDebuffIconArea = null;
    [SerializeField] private GameObject _buffDebuffPrefab = null;
    /// <summary>
    /// Icon objects created by ShowBUFFDEBUFF; each call destroys and replaces them, and
    /// GetBuffDebuffObjects hands out this same list.
    /// </summary>
    private List<GameObject> _buffDebuffIcons = new List<GameObject>();

    [SerializeField] private GameObject _uiMpGridLayout = null;
    [SerializeField] private GameObject _uiButton = null;
    
    [SerializeField] private GameObject _uiCharacterChangePanel = null;
    
    [SerializeField] public GameObject _SelectedObj = null;
    public int CharaSEQ { get; set; }
    GameManager _gameManager = null;
    CHAR.CharaData _charaData = null;
    private List<COMDATA.BUFFDEBUFF> _currentBuffDEBuffs = new List<COMDATA.BUFFDEBUFF>();
    /// <summary>
    /// Snapshot of the last values drawn. Update compares each one with _charaData to decide what
    /// to redraw, so a snapshot must be written whenever its display is refreshed, or the redraw
    /// repeats every frame.
    /// </summary>
    private int _currentHP = 0;
    private int _currentMP = 0;
    private int _currentMpGain = 0;
    private int _currentMaxHp = 0;
    private int _currentAtk = 0;
    private int _currentDef = 0;
    private int _currentSpd = 0;
    private int _currentLuc = 0;
    /// <summary>
    /// Last block value sent to the block counter, compared with blockPrm.BlockValue in Update.
    /// </summary>
    private int _currenBlock = 0;
    /// <summary>
    /// Number of buff/debuff entries at the last ShowBUFFDEBUFF. Only the count is compared, so
    /// changing an entry without changing the count does not redraw the icons.
    /// </summary>
    private int _currentBuffCount = 0;
    /// <summary>
    /// True while an HPTween coroutine is running; it keeps Update from starting a second one.
    /// </summary>
    private bool _hpTweening = false;
    [SerializeField] private Slider _uiHPSlider = null;
    [SerializeField] private Slider _uiMPSlider = null;

    CHAR.CharaMaster _charaMaster = null;
    [Header("見た目")]
    [SerializeField] private GameObject _imageBaseParty = null;
    [SerializeField] private GameObject _imageBaseSolo = null;

    [SerializeField] private GameObject _imageBlock = null;
    [SerializeField] private GameObject _textBlock = null;
    [SerializeField] private GameObject _blockBreakFx = null;
    public DamageNumber TextPrefab = null;
    SYS.SystemVariableMaster _systemVariableMaster = null;
    SYS.BDUIStatusVariable _bDUIStatusVariable = null;
    [SerializeField] private GameObject _hpGlowFxPrefab = null;
    [SerializeField] private GameObject _hpDownFxPrefab = null;
    [SerializeField] private GameObject _mpGlowFxPrefab = null;

    /// <summary>
    /// One grouped icon used when ShowBUFFDEBUFF merges identical effects: the shared effect and
    /// how many entries matched it.
    /// </summary>
    private class BuffDebufficon
    {
        public COMDATA.BUFFDEBUFF buffDebuff;
        public int count;
    }

    /// <summary>
    /// Both base images and the detail canvas start hidden; SetStatus later shows the party base.
    /// </summary>
    void Awake()
    {
        _imageBaseParty.SetActive(false);
        _imageBaseSolo.SetActive(false);
        _canvasStatusDetail.SetActive(false);
    }


    bool _guildflg=false;
    /// <summary>
    /// Must be called before the first Update when guildflg is false, because Update dereferences
    /// _charaData and its blockPrm. With guildflg true, Update does nothing and the panel stays as
    /// SetStatus drew it.
    /// </summary>
    public void Init(QUEST.EQUESTTYPE qUESTTYPE, CHAR.CharaData charadata, bool tutorial = false,bool guildflg =false)
    {
        _guildflg = guildflg;
        _gameManager = SingletonMonoBehaviour<GameManager>.Ins;
        _charaData = charadata;
        _charaMaster = _gameManager.charaMaster;
        _systemVariableMaster = _gameManager.systemVariableMaster;
        _bDUIStatusVariable = _systemVariableMaster.ScreenBDUI.BDUISystemStatus;
        CharaSEQ = _charaData.SEQ;
        // The change panel starts out not catching raycasts; SetCharacterChangePanelRayCast turns
        // that back on.
        SetCharacterChangePanelRayCast(false);
        // Tutorial panels get the face gradient enabled, and SetGradient turns it off again later.
        if (tutorial)
        {
            _imageUiFace.GetComponent<Coffee.UIExtensions.UIGradient>().SetEnable(true);
        }
        else
        {
            _imageUiFace.GetComponent<Coffee.UIExtensions.UIGradient>().SetEnable(false);
        }
        SetStatus(qUESTTYPE);
    }

    /// <summary>
    /// Turns off the gradient that Init enables for tutorials.
    /// </summary>
    public void SetGradient()
    {
        _imageUiFace.GetComponent<Coffee.UIExtensions.UIGradient>().SetEnable(false);
    }

    public void GlowHp()
    {
        // Each call instantiates a new effect under this panel at a fixed local offset: HP effects
        // use (40, 22) and MP effects use (0, -5).
        var fx = Instantiate(_hpGlowFxPrefab);
        fx.transform.SetParent(this.gameObject.transform);
        fx.transform.localScale = new Vector3(1, 1, 1);
        fx.transform.localPosition = new Vector3(40, 22, 0);
        fx.GetComponent<ParticleSystem>().Play();
    }

    public void DownHp()
    {
        var fx = Instantiate(_hpDownFxPrefab);
        fx.transform.SetParent(this.gameObject.transform);
        fx.transform.localScale = new Vector3(1, 1, 1);
        fx.transform.localPosition = new Vector3(40, 22, 0);
        fx.GetComponent<ParticleSystem>().Play();
    }

    public void GlowMp()
    {
        var fx = Instantiate(_mpGlowFxPrefab);
        fx.transform.SetParent(this.gameObject.transform);
        fx.transform.localScale = new Vector3(1, 1, 1);
        fx.transform.localPosition = new Vector3(0, -5f, 0);
        fx.GetComponent<ParticleSystem>().Play();
    }

    public void DownMp()
    {
        var fx = Instantiate(_hpDownFxPrefab);
        fx.transform.SetParent(this.gameObject.transform);
        fx.transform.localScale = new Vector3(1, 1, 1);
        fx.transform.localPosition = new Vector3(0, -5f, 0);
        fx.GetComponent<ParticleSystem>().Play();
    }

    public IEnumerator UpdateSELECT_RESET()
    {
        yield return null;
    }

    void SetStatus(QUEST.EQUESTTYPE qUESTTYPE)
    {
        // Looks up the face sprite by the character's ID. Find returns null when no master entry
        // matches, and reading IMGFACE would then throw. The two shadow images reuse the same
        // sprite.
        _imageUiFace.GetComponent<Image>().sprite = _charaMaster.Charas.Find(ch => ch.ID == _charaData.PlayerData.eCHARAID).IMGFACE;
        _imageUiFace_shadow_A.GetComponent<Image>().sprite = _imageUiFace.GetComponent<Image>().sprite;
        _imageUiFace_shadow_B.GetComponent<Image>().sprite = _imageUiFace.GetComponent<Image>().sprite;
        _uiMaxHp.GetComponent<TextMeshProUGUI>().text = _charaData.Hp.ToString();
        _uiCurrentHp.GetComponent<TextMeshProUGUI>().text = _charaData.currentHp.ToString();
        _uiMpGain.GetComponent<TextMeshProUGUI>().text = _charaData.MpGain.ToString();
        _uiCurrentMp.GetComponent<TextMeshProUGUI>().text = _charaData.currentMp.ToString();
        _uiCurrentAtk.GetComponent<TextMeshProUGUI>().text = _charaData.Atk.ToString();
        _uiCurrentDef.GetComponent<TextMeshProUGUI>().text = _charaData.Def.ToString();
        _uiCurrentSpd.GetComponent<TextMeshProUGUI>().text = _charaData.Spd.ToString();
        _uiCurrentLuc.GetComponent<TextMeshProUGUI>().text = _charaData.Luc.ToString();
        // The HP slider is scaled to max HP, while the MP slider has a fixed maximum of 20.
        _uiHPSlider.maxValue = _charaData.Hp;
        _uiHPSlider.value = _charaData.currentHp;
        _uiMPSlider.maxValue = 20f;
        _uiMPSlider.value = _charaData.currentMp;
        _imageBlock.SetActive(false);
        _textBlock.SetActive(false);
        // No snapshot fields are written here, so they stay 0, and on the first Update any nonzero
        // HP, MP or stat triggers HPTween, UpdateMP and SetStatus(). For example, with currentHp
        // 80 the slider is already at 80, so HPTween's loop exits at once while its counter runs
        // the text from 0 to 80.
        _uiMpGridLayout.GetComponent<BDUIMpManager>().UpdateMp(_charaData.currentMp);
        _imageBaseParty.SetActive(true);
    }

    /// <summary>
    /// Switches the icons between selectable mode, which attaches the pointer listener, and
    /// description-only mode.
    /// </summary>
    public void EnableCustamButton(bool flg)
    {
        foreach(var b in _buffDebuffIcons)
        {
            b.GetComponent<CustomButton>().EnableIndividualOnSelect(flg);
            if (flg)
            {
                b.GetComponent<BuffDebuffIconManager>().AddEventListenerOnPointer();
            }
            else
            {
                //説明のみ
                b.GetComponent<BuffDebuffIconManager>().AddEventListenerOnDescription();
            }
        }
    }
    /// <summary>
    /// Rewrites the stat texts and copies the values into the snapshot fields, which stops Update
    /// from calling this again every frame. MP gain is shown as "( +N/T)", so 3 becomes "( +3/T)".
    /// </summary>
    public void SetStatus()
    {
        _uiMaxHp.GetComponent<TextMeshProUGUI>().text = _charaData.Hp.ToString();
        _uiCurrentMp.GetComponent<TextMeshProUGUI>().text = _charaData.currentHp.ToString();
        _uiMpGain.GetComponent<TextMeshProUGUI>().text = "( +" + _charaData.MpGain.ToString() + "/T)";
        _uiCurrentAtk.GetComponent<TextMeshProUGUI>().text = _charaData.Atk.ToString();
        _uiCurrentDef.GetComponent<TextMeshProUGUI>().text = _charaData.Def.ToString();
        _uiCurrentSpd.GetComponent<TextMeshProUGUI>().text = _charaData.Spd.ToString();
        _uiCurrentLuc.GetComponent<TextMeshProUGUI>().text = _charaData.Luc.ToString();

        _currentAtk = _charaData.Atk;
        _currentDef = _charaData.Def;
        _currentSpd = _charaData.Spd;
        _currentLuc = _charaData.Luc;
        _currentMpGain = _charaData.MpGain;
        _currentMaxHp = _charaData.Hp;
        UpdateMP();
    }


    /// <summary>
    /// The face takes the given color unless that color equals the system default alpha color, in
    /// which case a fixed light gray (0.88) is used.
    /// </summary>
    public void FaceColorChange(Color color)
    {
        _imageUiFace.GetComponent<Image>().color = color;
        if (color == _systemVariableMaster.SystemColor.SystemAlphaDefult)
        {
            _imageUiFace.GetComponent<Image>().color = new Color(0.88f, 0.88f, 0.88f, 1.0f);
        }
    }
    
    public void SwitchSelected(Color color)
    {
        _SelectedObj.GetComponent<Image>().color = color;
    }
    /// <summary>
    /// Each check compares the chara data with what was last drawn. _currentHP is written only when
    /// HPTween finishes, so only one HPTween coroutine is started at a time until the bar
    /// reaches the target.
    /// </summary>
    void Update()
    {
        if (!_guildflg)
        {
            // A tween starts only when none is running, so a change that arrives during a tween is
            // picked up after it ends.
            if (_currentHP != _charaData.currentHp && !_hpTweening)
            {
                _hpTweening = true;
                StartCoroutine(HPTween());
            }
            if (_currentMP != _charaData.currentMp)
            {
                UpdateMP();
            }
            if (_currenBlock != _charaData.blockPrm.BlockValue)
            {
                UpdateBlock();
            }
            if (_charaData.BuffDEBuffs.Count != _currentBuffCount)
            {
                ShowBUFFDEBUFF(true);
            }
            // Any change in these six stats redraws all of them through SetStatus().
            if (_currentAtk != _charaData.Atk ||
                _currentDef != _charaData.Def ||
                _currentSpd != _charaData.Spd ||
                _currentLuc != _charaData.Luc ||
                _currentMpGain != _charaData.MpGain ||
                _currentMaxHp != _charaData.Hp)
            {
                SetStatus();
            }
        }
       
    }

    /// <summary>
    /// If the coroutine is stopped by deactivating the GameObject, HPTween never reaches its last
    /// line. Clearing the flag here lets Update start a new tween after reactivation.
    /// </summary>
    void OnDisable()
    {
        _hpTweening = false;
    }
    public IEnumerator HPTween()
    {
        // The text counter runs from the last drawn HP to the value captured here, while the
        // slider loop below re-reads currentHp each step. If HP changes mid-tween, the slider
        // follows it but _currentHP ends at this captured target, so Update sees a difference and
        // starts another tween.
        int target = _charaData.currentHp;
        _uiCurrentHp.GetComponent<TextMeshProUGUI>().DOCounter(_currentHP, target, 0.5f, false).SetEase(Ease.OutCirc);
        _uiHPSlider.maxValue=_charaData.Hp;
        WaitForSeconds waitmin = new WaitForSeconds(0.005f);
        // A gap above 20 closes by half (integer division) per step and a smaller gap by 1 per
        // step, with a 0.005 s wait between steps. Example: slider 100, target 40 goes 100, 70,
        // 55, then 54, 53 and so on down to 40.
        while ((int)_uiHPSlider.value != _charaData.currentHp)
        {
            if ((int)_uiHPSlider.value > _charaData.currentHp)
            {
                if ((int)_uiHPSlider.value - _charaData.currentHp > 20)
                {
                    _uiHPSlider.value -= ((int)_uiHPSlider.value - _charaData.currentHp) / 2;
                }
                else
                {
                    _uiHPSlider.value -= 1;
                }
            }
            else
            {
                if (_charaData.currentHp - (int)_uiHPSlider.value > 20)
                {
                    _uiHPSlider.value += (_charaData.currentHp - (int)_uiHPSlider.value) / 2;
                }
                else
                {
                    _uiHPSlider.value += 1;
                }
            }
            yield return waitmin;
        }
        _currentHP = target;
        _hpTweening = false;
       
    }

    /// <summary>
    /// Pushes currentMp to the MP grid and text and records it, so Update's MP check stops firing.
    /// </summary>
    public void UpdateMP()
    {
        _uiMpGridLayout.GetComponent<BDUIMpManager>().UpdateMp(_charaData.currentMp);
        _uiCurrentMp.GetComponent<TextMeshProUGUI>().text = _charaData.currentMp.ToString();
        _currentMP = _charaData.currentMp;
      
    }

    /// <summary>
    /// The snapshot is updated at once so Update does not restart the counter during its 0.5 s run,
    /// and icon visibility changes only when the counter completes. Example: block 0 to 5 counts
    /// up, then shows the icon and text; 5 to 0 counts down, then hides them.
    /// </summary>
    void UpdateBlock()
    {
        int start = _currenBlock;
        int val = _charaData.blockPrm.BlockValue;
        _textBlock.GetComponent<TextMeshProUGUI>()
            .DOCounter(start, val, 0.5f, true).SetEase(Ease.OutCirc)
            .OnComplete(() =>
            {
                UpdateBlockIcon();
            });
        _currenBlock = _charaData.blockPrm.BlockValue;
    }

    /// <summary>
    /// Shows the icon and number for any nonzero block value, including negative ones, and hides
    /// both at zero.
    /// </summary>
    public void UpdateBlockIcon()
    {
        if (_charaData.blockPrm.BlockValue != 0)
        {
            _imageBlock.SetActive(true);
            _textBlock.SetActive(true);
            return;
        }

        int UILayer = LayerMask.NameToLayer("UI");
        _imageBlock.SetActive(false);
        _textBlock.SetActive(false);
    }

    /// <summary>
    /// Uses the same stepping as HPTween but moves the MP slider, and sets the text at once instead
    /// of counting it.
    /// </summary>
    public IEnumerator MPTween()
    {
        _uiCurrentMp.GetComponent<TextMeshProUGUI>().text = _charaData.currentMp.ToString();
        WaitForSeconds waitmin = new WaitForSeconds(0.005f);
        while ((int)_uiMPSlider.value != _charaData.currentMp)
        {
            if ((int)_uiMPSlider.value > _charaData.currentMp)
            {
                if ((int)_uiMPSlider.value - _charaData.currentMp > 20)
                {
                    _uiMPSlider.value -= ((int)_uiMPSlider.value - _charaData.currentMp) / 2;
                }
                else
                {
                    _uiMPSlider.value -= 1;
                }
            }
            else
            {
                if (_charaData.currentMp - (int)_uiMPSlider.value > 20)
                {
                    _uiMPSlider.value += (_charaData.currentMp - (int)_uiMPSlider.value) / 2;
                }
                else
                {
                    _uiMPSlider.value += 1;
                }
            }
            yield return waitmin;
        }

        _currentMP = _charaData.currentMp;
    }

    /// <summary>
    /// Delegates to BDUIMpManager; ClearPlannedMp removes the preview.
    /// </summary>
    public void SetPlannedMp(int currentMp,int MpCost,bool select=false)
    {
        _uiMpGridLayout.GetComponent<BDUIMpManager>().SetPlannedMp(currentMp,MpCost,select);
    }

    public void ClearPlannedMp()
    {
        _uiMpGridLayout.GetComponent<BDUIMpManager>().ClearPlannedMpost();
    }

    public void TouchBuffDebuffIcon()
    {

    }

    /// <summary>
    /// Destroys every current icon and rebuilds them from _charaData.BuffDEBuffs. Update calls this
    /// with true, and the flag is passed to each icon as noturnflg.
    /// </summary>
    public void ShowBUFFDEBUFF(bool noturnflg = false)
    {
        _buffDebuffIcons.ForEach(bi => { Destroy(bi); });
        _buffDebuffIcons.Clear();

        // Above 14 entries, entries with equal ID, Value and TURN share one icon that carries
        // their count. At 14 or fewer, each entry gets its own icon with count 0. Example: 16
        // entries of which three are identical yield 14 icons.
        if (_charaData.BuffDEBuffs.Count() > 14)
        {
            List<BuffDebufficon> _bufficons=new List<BuffDebufficon>();
            foreach (var b in _charaData.BuffDEBuffs)
            {
                if (_bufficons.FindIndex(f => f.buffDebuff.ID == b.ID && f.buffDebuff.Value == b.Value && f.buffDebuff.TURN == b.TURN) == -1)
                {
                    BuffDebufficon _bufficon = new BuffDebufficon();
                    _bufficon.buffDebuff = new COMDATA.BUFFDEBUFF();
                    _bufficon.buffDebuff = b;
                    _bufficon.count++;
                    _bufficons.Add(_bufficon);
                }
                else
                {
                    _bufficons.Find(f => f.buffDebuff.ID == b.ID && f.buffDebuff.Value == b.Value && f.buffDebuff.TURN == b.TURN).count++;
                }
            }
            
            foreach (BuffDebufficon bf_ in _bufficons)
            {
                var obj = Instantiate(_buffDebuffPrefab);
                obj.transform.SetParent(_baffDebuffIconArea.transform);
                // Layer 5 is Unity's built-in UI layer.
                obj.layer = 5;
                obj.GetComponent<BuffDebuffIconManager>().Init(bf_.buffDebuff, false,noturnflg,false,true,0, _charaData,bf_.count);
                _buffDebuffIcons.Add(obj);
            }

            // Cell height shrinks as the icon count grows: above 28 it is 4, above 21 it is 6,
            // above 14 it is 8, otherwise 11. Because grouping can reduce the count, a list of
            // more than 14 entries can still end with full-height cells.
            if (_buffDebuffIcons.Count > 28)
            {
                _baffDebuffIconArea.GetComponent<GridLayoutGroup>().cellSize = new Vector2(11, 4);
                _baffDebuffIconArea.GetComponent<GridLayoutGroup>().spacing = new Vector2(10, 3);
            }
            else if (_buffDebuffIcons.Count > 21)
            {
                _baffDebuffIconArea.GetComponent<GridLayoutGroup>().cellSize = new Vector2(11, 6);
                _baffDebuffIconArea.GetComponent<GridLayoutGroup>().spacing = new Vector2(10, 3);
            }
            else if (_buffDebuffIcons.Count > 14)
            {
                _baffDebuffIconArea.GetComponent<GridLayoutGroup>().cellSize = new Vector2(11, 8);
                _baffDebuffIconArea.GetComponent<GridLayoutGroup>().spacing = new Vector2(10, 4);
            }
            else
            {
                _baffDebuffIconArea.GetComponent<GridLayoutGroup>().cellSize = new Vector2(11, 11);
                _baffDebuffIconArea.GetComponent<GridLayoutGroup>().spacing = new Vector2(10, 11);

            }
        }
        else
        {
            // One icon per entry with count 0; the cell sizing below uses the same steps as the
            // grouped path.
            foreach (var bf in _charaData.BuffDEBuffs)
            {
                var obj = Instantiate(_buffDebuffPrefab);
                obj.transform.SetParent(_baffDebuffIconArea.transform);
                obj.layer = 5;
                obj.GetComponent<BuffDebuffIconManager>().Init(bf, false, noturnflg, false, true, 0, _charaData,0);
                _buffDebuffIcons.Add(obj);
            }

            if (_buffDebuffIcons.Count > 28)
            {
                _baffDebuffIconArea.GetComponent<GridLayoutGroup>().cellSize = new Vector2(11, 4);
                _baffDebuffIconArea.GetComponent<GridLayoutGroup>().spacing = new Vector2(10, 3);
            }
            else if (_buffDebuffIcons.Count > 21)
            {
                _baffDebuffIconArea.GetComponent<GridLayoutGroup>().cellSize = new Vector2(11, 6);
                _baffDebuffIconArea.GetComponent<GridLayoutGroup>().spacing = new Vector2(10, 3);
            }
            else if (_buffDebuffIcons.Count > 14)
            {
                _baffDebuffIconArea.GetComponent<GridLayoutGroup>().cellSize = new Vector2(11, 8);
                _baffDebuffIconArea.GetComponent<GridLayoutGroup>().spacing = new Vector2(10, 4);
            }
            else
            {
                _baffDebuffIconArea.GetComponent<GridLayoutGroup>().cellSize = new Vector2(11, 11);
                _baffDebuffIconArea.GetComponent<GridLayoutGroup>().spacing = new Vector2(10, 11);

            }
        }
        // Recording the count stops Update from rebuilding again until the list length changes.
        _currentBuffCount = _charaData.BuffDEBuffs.Count;
    }


    /// <summary>
    /// Builds a list holding only ATK and DEF entries of the BUFF category. Entries with the same
    /// category, value type and TURN are merged by adding their Value into the Clone result of the
    /// first one. All other entries are absent from the result, which replaces the caller's list.
    /// Example: ATK 5 for 3 turns, ATK 2 for 3 turns and ATK 4 for 2 turns become ATK 7 for 3 turns
    /// and ATK 4 for 2 turns.
    /// </summary>
    public void ConsolidateBuffDebuffs(ref List<COMDATA.BUFFDEBUFF> BuffDEBuffs)
    {
        // ATK/DEFシナジーをリストアップ
        var SynergyBuffList = BuffDEBuffs
            .Where(b => b.CATEGORY == BU.EBUFFCATEGORY.BUFF && (b.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.ATK || b.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.DEF))
            .ToList();

        var consolidated = new List<COMDATA.BUFFDEBUFF>();

        foreach (var buff in SynergyBuffList)
        {
            // 同じシナジーをマージする
            var existing = consolidated.FirstOrDefault(b => b.CATEGORY == buff.CATEGORY && b.vALUTYPE == buff.vALUTYPE &&b.TURN == buff.TURN);

            if (existing != null)
            {
                existing.Value += buff.Value; // 値を加算
            }
            else
            {
                consolidated.Add(buff.Clone());
            }
        }

        BuffDEBuffs = consolidated;
    }
        
    

    
    /// <summary>
    /// Color and font are set on the shared prefab before Spawn. The pop appears at the HP pop
    /// anchor's world position shifted by the master TextPosOffset, with z at 0.
    /// </summary>
    public void SetPopText(string msg, Color color)
    {
        TextPrefab.SetColor(color);
        TextPrefab.SetFontMaterial(SingletonMonoBehaviour<CALBETEC.FontManager>.Ins.currentMainFont);
        var pos = new Vector3(_hpPopPos.transform.position.x + _bDUIStatusVariable.TextPosOffset.x, _hpPopPos.transform.position.y + _bDUIStatusVariable.TextPosOffset.y, 0);
        TextPrefab.Spawn(pos, msg);
    }
    
    
    /// <summary>
    /// Returns the live list, which the next ShowBUFFDEBUFF empties and refills.
    /// </summary>
    public List<GameObject> GetBuffDebuffObjects()
    {
        return this._buffDebuffIcons;
    }

    /// <summary>
    /// Sets the icon area's canvas sorting order, so callers can draw the icons above or below
    /// other canvases.
    /// </summary>
    public void SetBuffDebuffArea(int order)
    {
        _baffDebuffIconArea.GetComponent<Canvas>().sortingOrder = order;
    }

    public GameObject GetButtonObject()
    {
        return _uiButton;
    }
    
    public GameObject GetCharacterChange()
    {
        return _uiCharacterChangePanel;
    }

    public void SetCharacterChangePanelRayCast(bool flg)
    {
        _uiCharacterChangePanel.GetComponent<Image>().raycastTarget = flg;
    }
}
