using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DUNGEON;
using SHOP;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One room tile of the dungeon map, on the same object as its Button, CanvasGroup and
/// CustomButton. It shows the room's event panel in the colours of the room event master, the
/// glow of a room the party may enter, the pre-closed and closed covers and the tutorial mark,
/// plays the event's effects, slides with the map, and rolls the goods of a shop room.
/// </summary>
public class DungeonRoomManager : MonoBehaviour
{
    /// <summary>
    /// The event panel: its CanvasGroup shows and hides it, its Image takes the event's base colour.
    /// </summary>
    [SerializeField] private GameObject _actionPanel;
    /// <summary>
    /// Parent of the event effects (born, ready, stop, fade).
    /// </summary>
    [SerializeField] private Transform _fxParent;
    /// <summary>
    /// The glow of a room the party can move into.
    /// </summary>
    [SerializeField] private GameObject _openFx;
    [SerializeField] private GameObject _preCloseCover;
    [SerializeField] private GameObject _closeCover;
    [SerializeField] private GameObject _naviIcon;
    /// <summary>
    /// Played by DungeonManager when a piece lands on the room; carries a ParticleSystem.
    /// </summary>
    public GameObject _landing_fx;

    /// <summary>
    /// Lacryma rooms give value × level / 2 up to value × level; a passed room turned into a
    /// lacryma room is level 2.
    /// </summary>
    public int _roomLevel = 1;

    /// <summary>
    /// The room this tile shows. DungeonManager writes its event type when it converts the room.
    /// </summary>
    public RoomData RoomData { get; private set; }

    /// <summary>
    /// Seconds of the fade-in when the room appears.
    /// </summary>
    private const float AppearTime = 0.2f;

    private EROOM_CONDITION _roomCondition = EROOM_CONDITION.OPEN;
    private EV.RoomEvent _roomEvent;
    /// <summary>
    /// Target of the map slide, so slides started before the last one ended add up exactly.
    /// </summary>
    private Vector3 _targetPos;
    private Tweener _moveTweener;
    private Tweener _panelTweener;
    private GameObject _readyFx;
    private List<GameObject> _effects = new List<GameObject>();

    public void Init(DungeonRoomManager_In dungeonRoomManager_In)
    {
        RoomData = dungeonRoomManager_In.roomData;
        _roomLevel = 1;
        _roomCondition = EROOM_CONDITION.OPEN;
        // DungeonManager places the tile before Init, so this is where the map puts it.
        _targetPos = transform.localPosition;

        _openFx.SetActive(false);
        _preCloseCover.SetActive(false);
        _closeCover.SetActive(false);
        _naviIcon.SetActive(false);

        UpdateRoomPanel(RoomData.eROOMTYPE);

        GetComponent<CanvasGroup>().alpha = 0;
        StartCoroutine(CoAppear(dungeonRoomManager_In.wait, dungeonRoomManager_In.RoomCreateBgmFlg, dungeonRoomManager_In.uniTaskCompletion));
    }

    /// <summary>
    /// The tile fades in after its delay, with the born effect, and completes the batch's source
    /// once it is fully shown.
    /// </summary>
    private IEnumerator CoAppear(float wait, bool sound, Cysharp.Threading.Tasks.UniTaskCompletionSource completion)
    {
        if (wait > 0)
        {
            yield return new WaitForSeconds(wait);
        }
        if (sound)
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.ROOM_BRON);
        }
        GetComponent<CanvasGroup>().DOFade(1, AppearTime);
        PlayEffect(_roomEvent?.EFFECT_BORN);
        yield return new WaitForSeconds(AppearTime);
        completion?.TrySetResult();
    }

    public Button GetButton()
    {
        return GetComponent<Button>();
    }

    public EROOM_CONDITION GetRoomCondition()
    {
        return _roomCondition;
    }

    /// <summary>
    /// Slides the tile by offset over movespeed seconds, as the map scrolls under the party.
    /// </summary>
    public void MoveRoom(Vector2 offset, float movespeed)
    {
        _targetPos += new Vector3(offset.x, offset.y, 0);
        _moveTweener?.Kill();
        _moveTweener = transform.DOLocalMove(_targetPos, movespeed);
    }

    /// <summary>
    /// Lights the room as a place the party can go, with the event's ready effect. A room already
    /// lit keeps its effect.
    /// </summary>
    public void OpenRoomFx()
    {
        _openFx.SetActive(true);
        if (_readyFx == null && _roomEvent != null && _roomEvent.EFFECT_READY != null)
        {
            _readyFx = Instantiate(_roomEvent.EFFECT_READY, _fxParent);
        }
    }

    public void StopOpenRoomFx()
    {
        _openFx.SetActive(false);
        if (_readyFx != null)
        {
            Destroy(_readyFx);
            _readyFx = null;
        }
    }

    /// <summary>
    /// A room left behind: covered, and PRECLOSE until StopPreCloseRoom opens it again.
    /// </summary>
    public void PreCloseRoom()
    {
        _roomCondition = EROOM_CONDITION.PRECLOSE;
        _preCloseCover.SetActive(true);
    }

    public void StopPreCloseRoom()
    {
        _roomCondition = EROOM_CONDITION.OPEN;
        _preCloseCover.SetActive(false);
    }

    /// <summary>
    /// A room shut for good: no glow, and the closed cover. Its input is taken away by the caller.
    /// </summary>
    public void CloseRoom()
    {
        StopOpenRoomFx();
        _closeCover.SetActive(true);
    }

    public void SetNaviIcon()
    {
        _naviIcon.SetActive(true);
    }

    public void CleaNaviIcon()
    {
        _naviIcon.SetActive(false);
    }

    /// <summary>
    /// Gives the room another event: the data and the panel change together.
    /// </summary>
    public void UpdateRoomEvent(EV.EROOMTYPE eROOMTYPE)
    {
        RoomData.eROOMTYPE = eROOMTYPE;
        UpdateRoomPanel(eROOMTYPE);
    }

    /// <summary>
    /// Shows the panel of an event type without touching the room data. A type the room event
    /// master does not list (NONE) has no panel.
    /// </summary>
    public void UpdateRoomPanel(EV.EROOMTYPE eROOMTYPE)
    {
        _roomEvent = SingletonMonoBehaviour<GameManager>.Ins.roomEventMaster.EVENTs.Find(ev => ev.ID == eROOMTYPE);
        _actionPanel.SetActive(_roomEvent != null);
        if (_roomEvent != null)
        {
            _actionPanel.GetComponent<Image>().color = _roomEvent.COLOR_PANEL_BASE;
        }
    }

    /// <summary>
    /// Puts the panel back to its state before the born animation: hidden, with no effects left.
    /// </summary>
    public void ResetRoomPanelAnimation()
    {
        _panelTweener?.Kill();
        foreach (var fx in _effects)
        {
            if (fx != null) Destroy(fx);
        }
        _effects.Clear();
        _actionPanel.GetComponent<CanvasGroup>().alpha = 0;
    }

    /// <summary>
    /// The panel appears with the event's born effect; the coroutine lasts wait seconds.
    /// </summary>
    public IEnumerator ActionPanelAnimeBorn(float wait)
    {
        _panelTweener?.Kill();
        PlayEffect(_roomEvent?.EFFECT_BORN);
        _panelTweener = _actionPanel.GetComponent<CanvasGroup>().DOFade(1, wait);
        yield return new WaitForSeconds(wait);
    }

    /// <summary>
    /// The party has landed on the room: the event's stop effect plays for wait seconds.
    /// </summary>
    public IEnumerator ActionPanelAnimeStop(float wait)
    {
        StopOpenRoomFx();
        PlayEffect(_roomEvent?.EFFECT_STOP);
        yield return new WaitForSeconds(wait);
    }

    /// <summary>
    /// The room's event is over: the panel fades out over wait seconds with the fade effect.
    /// </summary>
    public IEnumerator ActionPanelAnimeFade(float wait)
    {
        _panelTweener?.Kill();
        PlayEffect(_roomEvent?.EFFECT_FADE);
        _panelTweener = _actionPanel.GetComponent<CanvasGroup>().DOFade(0, wait);
        yield return new WaitForSeconds(wait);
    }

    /// <summary>
    /// Hides the panel at once, for a room whose event was already played (a resumed floor).
    /// </summary>
    public void ActionPanelHidden()
    {
        _panelTweener?.Kill();
        _actionPanel.GetComponent<CanvasGroup>().alpha = 0;
    }

    private void PlayEffect(GameObject effectPrefab)
    {
        if (effectPrefab == null) return;
        _effects.RemoveAll(fx => fx == null);
        _effects.Add(Instantiate(effectPrefab, _fxParent));
    }

    /// <summary>
    /// Rolls the goods of a shop room from the shop table of the current floor (MULTI_01 for
    /// floor 1 up to MULTI_04 for floor 4 and beyond), listed items first, then lacrymas, amulets
    /// and magic, numbered in that order. A table with a chance of its own (0 to 10) is offered
    /// only when that roll succeeds; each offered table lists NUM entries drawn by their PROB
    /// weights, no entry twice. The magic entries only hold places: the shop draws their spells.
    /// </summary>
    public ShopData CreateShop()
    {
        var shopData = new ShopData();
        var saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
        int floor = Mathf.Clamp(saveData.currentDungeon.CurrentFloor, 1, 4);
        var table = SingletonMonoBehaviour<GameManager>.Ins.shopTableMaster.SHOPTABLES.Find(t => t.ID == (ESHOPTABLEID)(floor - 1));
        int pos = 0;
        foreach (var p in Draw(table.itemShopTable, table.itemShopTable.iTEMPROBs))
        {
            shopData.ITEMIDs.Add(new ItemShopData { ID = p.ID, Num = p.Num, SHOPPOS = pos++ });
        }
        foreach (var p in Draw(table.lacrimaShopTable, table.lacrimaShopTable.lACRIMAPROBs))
        {
            shopData.LACRIMAIDs.Add(new LacrimaShopData { ID = p.ID, Num = p.Num, SHOPPOS = pos++ });
        }
        foreach (var p in Draw(table.amuletShopTable, table.amuletShopTable.aMULETROBs))
        {
            shopData.AMULETIDs.Add(new AmuletShopData { ID = p.ID, Num = p.Num, SHOPPOS = pos++ });
        }
        foreach (var p in Draw(table.magicShopTable, table.magicShopTable.mAGICPROBs))
        {
            shopData.eMAGICIDs.Add(new MagicShopData { ID = p.ID, Num = p.Num, SHOPPOS = pos++ });
        }
        return shopData;
    }

    private List<T> Draw<T>(TableProb tableProb, List<T> entries) where T : ShopIndividualProb
    {
        var result = new List<T>();
        if (entries.Count == 0)
        {
            return result;
        }
        // -1 leaves the table always offered; 0 to 10 is its own chance out of 10.
        if (tableProb.TBLEPROB >= 0 && CALBETECRandom.Range(0f, 10f) >= tableProb.TBLEPROB)
        {
            return result;
        }

        var pool = new List<T>(entries);
        for (int i = 0; i < tableProb.NUM && pool.Count > 0; i++)
        {
            float total = pool.Sum(e => e.PROB);
            if (total <= 0)
            {
                break;
            }
            float roll = CALBETECRandom.Range(0f, total);
            var pick = pool[pool.Count - 1];
            foreach (var e in pool)
            {
                if (roll < e.PROB)
                {
                    pick = e;
                    break;
                }
                roll -= e.PROB;
            }
            result.Add(pick);
            pool.Remove(pick);
        }
        return result;
    }
}
