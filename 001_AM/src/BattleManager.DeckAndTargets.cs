/*
 * Builds and refills a player's card hand in battle, and runs the enemy-targeting,
 * information-navigation and camera-pan UI modes. DeckShuffle turns the character's TmpDeck pool
 * into a new draw pile and skips cards still held in the hand. HandSlotReload draws from
 * CurrentDeck into empty hand slots, calls DeckShuffle when the pile runs dry and applies
 * reload-damage debuffs; DeckReload charges the reload cost and then runs that fill.
 * OpenBDUINavigate and CloseNaviGate swap the battle screen for a navigation list and back, with
 * OpenNavigateMode guarding reentry, and BattleShortCut rebuilds the shortcut console whenever a
 * mode ends. Targeting keys on TempBattleData.CTEnemySEQ and on each enemy's status panel
 * (B_STATUS), which is null once destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AM;
using CAM;
using CALBETEC;
using NAVI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class BattleManager : SingletonMonoBehaviour<BattleManager>
{
    /// <summary>
    /// A deck card is held while the first hand slot with its UID is filled, meaning not EmptyFlg
    /// and not NONE; a shuffle leaves it out. An emptied slot keeps its UID, and that card can be
    /// drawn again.
    /// </summary>
    public bool IsHeldInHand(CHAR.CharaData charaData, MAGIC.MagicSlotData card)
    {
        var slot = charaData.PlayerData.HandCard.Find(hs => hs.UID == card.UID);
        return slot != null && !slot.EmptyFlg && slot.EMAGICID != MAGIC.EMAGICID.NONE;
    }

    /// <summary>
    /// Returns a new draw pile made of copies of the TmpDeck entries not held in the hand, with a
    /// pending one-off card (TMP_ADD_CARD) on top. The pile is in random order unless the debug
    /// flag or noshuffle is set. TmpDeck itself also changes: INSTANT cards are dropped from it and
    /// the one-off card is appended to it. The result can be empty, for example when every TmpDeck
    /// card is in the hand and no one-off card is pending; HandSlotReload then stops filling.
    /// </summary>
    public List<MAGIC.MagicSlotData> DeckShuffle(CHAR.CharaData charaData , bool noshuffle = false)
    {

        var tmpDeck       = new List<MAGIC.MagicSlotData>();
        var acharaData    = charaData;
        var shuffleResult = new List<MAGIC.MagicSlotData>();

        foreach (var m in acharaData.PlayerData.TmpDeck)
        {

            if (IsHeldInHand(acharaData, m))
            {
                Debug.Log("¥¥¥¥補充：" + m.EMAGICID +"/" +m.UID + "は手札に存在するため山札補充には省かれました");
                continue;
            }

            // Each pile entry is a new object, so removing it from the pile later leaves TmpDeck's
            // list as it was. Seq is reset to 0 here and gets its real value when HandSlotReload
            // puts the card in a hand slot.
            var addData = new MAGIC.MagicSlotData();

            addData.UID      = m.UID;
            addData.EMAGICID = m.EMAGICID;
            addData.Seq      = 0;
            addData.Count    = m.Count;
            addData.Value    = m.Value;
            addData.ExMagic  = m.ExMagic;
            addData.ex       = m.ex;

            tmpDeck.Add(addData);

        }

        foreach (var card in tmpDeck)
        {
            Debug.Log("カードチェック" + card.EMAGICID);

            // Finds the master magic by ID and clones it with the card's ExMagic and ex to read
            // INSTANT. An INSTANT card is removed from TmpDeck but stays in this pile, so it is
            // dealt in this shuffle and left out of every later one. RemoveAll matches by UID, so
            // it drops every TmpDeck entry that shares that UID.
            if (_magicMaster.MAGICs.Find(ma => ma.ID == card.EMAGICID).CloneMagic(card.ExMagic , card.ex).INSTANT)
            {
                acharaData.PlayerData.TmpDeck.RemoveAll(td => td.UID == card.UID);
            }
        }

        var tmpCount = tmpDeck.Count;

        // With the debug flag or noshuffle, the pile keeps TmpDeck order. Otherwise each step
        // takes a random remaining entry and removes it, a draw without replacement that yields a
        // permutation. Example: for A,B,C, a pick of 1 takes B, then a pick of 0 from A,C takes A,
        // leaving C, so the result is B,A,C.
        if (_systemVariableMaster.DBGPrm.DbgFlg || noshuffle)
        {

            for (var i = 0; i < tmpCount; i++)
            {

                // Taking index 0 each time moves the cards across in their existing order.
                shuffleResult.Add(tmpDeck[0]);
                tmpDeck.RemoveAt(0);

            }

        }
        else
        {

            for (var i = 0; i < tmpCount; i++)
            {

                var random = CALBETECRandom.Range(0, tmpDeck.Count);

                shuffleResult.Add(tmpDeck[random]);

                tmpDeck.RemoveAt(random);
            }

        }

        // Sorting on EmptyFlg puts entries with EmptyFlg false ahead of those with true, because
        // false compares lower than true.
        shuffleResult.Sort((p, x) => p.EmptyFlg.CompareTo(x.EmptyFlg));

        // A pending one-off card goes in at index 0, so it is the next card drawn. It is also
        // appended to TmpDeck, so later shuffles can deal it again. UID 99999 is the key that
        // IsHeldInHand and the INSTANT removal use for it. The field is reset to NONE at the end,
        // so the card, its popup message and its sound belong to a single shuffle.
        if (_battleManager_In.TMP_ADD_CARD != MAGIC.EMAGICID.NONE)
        {

            var tmpAddData      = new MAGIC.MagicSlotData();
            tmpAddData.UID      = 99999;
            tmpAddData.EMAGICID = _battleManager_In.TMP_ADD_CARD;
            tmpAddData.Seq      = 0;
            tmpAddData.Count    = 0;
            tmpAddData.Value    = 0;
            tmpAddData.ExMagic  = new MAGIC.ExMagic();

            shuffleResult.Insert(0 , tmpAddData);
            acharaData.PlayerData.TmpDeck.Add(tmpAddData);

            var popstrings       = new StringConv();
            popstrings.format    = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TRY_CARD);
            popstrings.CARD      = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_NAME_.ToString() + _battleManager_In.TMP_ADD_CARD);
            
            var popstring        = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(popstrings , false);
            
            SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(popstring , COMDATA.ETEXTTYPE.WARNING , 2 , _systemVariableMaster.ScreenRest.restVariable.MSG_ADJUST);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl , true);
            _battleManager_In.TMP_ADD_CARD = MAGIC.EMAGICID.NONE;
        }


        return shuffleResult;
    }

    /// <summary>
    /// Fills every empty slot of handslot from the front of deck and returns true if the deck had
    /// to be reshuffled at least once. Each drawn card is removed from deck, and its slot gets
    /// EmptyFlg false, Turn 0, AnimationFlg true and CharaDeckSeq[seq] as Seq. The reshuffle reads
    /// _playerDatas[seq] and the debuff acts on BCHARs[seq], so seq must point to the same
    /// character in all three lists.
    /// </summary>
    private bool HandSlotReload(List<MAGIC.MagicSlotData> handslot , List<MAGIC.MagicSlotData> deck , int seq)
    {
        var redrawFlg = false;

        // The outer while loop reruns the fill after a reshuffle, because a pass that reshuffles
        // leaves the slot it was on still empty. If DeckShuffle returns nothing, the fill stops and
        // the remaining slots stay empty.
        while (handslot.Any(hs => hs.EmptyFlg))
        {
            // Where is evaluated lazily. Setting EmptyFlg false on a filled slot changes only the
            // slot object and not the list, so the enumeration stays valid while slots are filled.
            foreach (var ee in handslot.Where(hs => hs.EmptyFlg))
            {
                if (deck.Count != 0)
                {
                    ee.EMAGICID    = deck[0].EMAGICID;
                    ee.Value       = deck[0].Value;
                    ee.Count       = deck[0].Count;
                    ee.Turn        = 0;
                    ee.ExMagic     = deck[0].ExMagic;
                    ee.EmptyFlg    = false;
                    ee.AnimationFlg = true;
                    ee.Seq         = CharaDeckSeq[seq];
                    ee.UID         = deck[0].UID;
                    ee.ex          = deck[0].ex;
                    deck.RemoveAt(0);
                }
                else
                {
                    // A pass that reaches this branch draws nothing for this slot. The new cards
                    // are drawn by later slots in the same pass or by the next pass of the outer
                    // loop.
                    var reshuffled = DeckShuffle(_playerDatas[seq]);

                    if (reshuffled.Count == 0)
                    {
                        return redrawFlg;
                    }

                    deck.AddRange(reshuffled);

                    var ba = BCHARs[seq].GetComponent<BattleActionManager>();

                    // Each DECK_RELOAD_DAMAGE entry with TURN other than 0 applies on its own
                    // while the character is alive, so two such entries deal damage twice. Damage
                    // is current HP times Value, rounded up; at 1 HP or less no HP is taken.
                    // Example: HP 50 with Value 0.1 gives 5 and leaves 45. HP 3 with Value 0.5
                    // gives ceil(1.5)=2 and leaves 1. HP 2 with Value 1 gives 2, which is not
                    // below HP, so HP is set to 1.
                    if (ba.charaData.BuffDEBuffs.FindIndex(bd => bd.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.DECK_RELOAD_DAMAGE) != -1)
                    {
                        foreach (var reloadDebuff in ba.charaData.BuffDEBuffs)
                        {
                            if (reloadDebuff.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.DECK_RELOAD_DAMAGE && !ba.charaData.DeathFlg && reloadDebuff.TURN != 0)
                            {
                                var damage = 0;
                                damage = Mathf.CeilToInt(ba.charaData.currentHp  * reloadDebuff.Value);

                                var debuff = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == reloadDebuff.ID);

                                if (ba.charaData.currentHp <= 1)
                                {
                                    damage = 0;
                                }
                                else if (ba.charaData.currentHp <= damage)
                                {
                                    // Subtracting HP minus 1 leaves exactly 1 HP.
                                    ba.charaData.currentHp -= ba.charaData.currentHp -  1;
                                }
                                else
                                {
                                    ba.charaData.currentHp -= damage;
                                }

                                var behaviorDscription = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT , COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() +  reloadDebuff.vALUTYPE);

                                // Both coroutines start at once. One pops the debuff type name,
                                // and the other pops the computed damage in DMG style with a
                                // random integer argument from 25 to 39, since the int overload of
                                // Random.Range excludes the upper bound.
                                StartCoroutine(ba.PopOther_wait(COMDATA.ECHARATYPE.PLAYER , seq , behaviorDscription));
                                StartCoroutine(ba.PopOther(COMDATA.ECHARATYPE.PLAYER , seq , damage.ToString() , MAGIC.EMAGICKIND.DMG  , 0.2f , UnityEngine.Random.Range(25 , 40) ,
                                    1.8f));

                                // The effect and sound come from the master buff/debuff entry
                                // whose ID matches this debuff.
                                SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(debuff.EFFECT , BCHARs[seq].transform , new Vector3(0 , 0));
                                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(debuff.SE);

                                if (ba.charaData.currentHp == 0)
                                {
                                    ba.charaData.currentHp = 0;

                                    ba.DoDeath(true , false , false);
                                }
                            }
                        }
                    }

                    // Set after a successful reshuffle so the caller learns that a reload
                    // happened. Later passes never clear it.
                    redrawFlg = true;
                }
            }
        }

        return redrawFlg;
    }

    /// <summary>
    /// Charges the reload cost unless AUTOReload is on: HP by GetReloadHPCost or MP by
    /// ReloadMpCost, as eRELAODCOST selects. The cost is subtracted as is, with no lower bound
    /// applied here. It then refills the hand from CurrentDeck, refreshes the command UI with
    /// redraw passed through, and calls the tutorial reload hook if one is set. The result of
    /// HandSlotReload is not used.
    /// </summary>
    private void DeckReload(CHAR.CharaData charaData , bool redraw = false)
    {
        if (!SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemPrm.AUTOReload)
        {
            switch (SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemPrm.eRELAODCOST)
            {
                case SYS.ERELAODCOST.HP:
                    charaData.currentHp -= SingletonMonoBehaviour<UtilityManager>.Ins.GetReloadHPCost(charaData);
                    break;
                case SYS.ERELAODCOST.MP:
                    charaData.currentMp -= SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemPrm
                        .ReloadMpCost;

                    break;

            }
        }

        HandSlotReload(charaData.PlayerData.HandCard , charaData.PlayerData.CurrentDeck , charaData.SEQ);

        UpdateCommand(true , false , redraw);

        _tutorialReload?.Invoke();
    }

    /// <summary>
    /// Destroys the status panel of the enemy with this SEQ and sets B_STATUS to null. The
    /// targeting and navigation methods below check for that null before they touch a panel.
    /// </summary>
    public void EnemyStatusDestroy(int seq)
    {
        var enemydate = TempBattleData.EnemyDatas.Find(en => en.charaData.SEQ == seq);

        Destroy(enemydate.B_STATUS);

        enemydate.B_STATUS = null;
    }

    /// <summary>
    /// Returns the first Button found on the object itself or, failing that, on its children.
    /// </summary>
    private Button GetObjButton(GameObject obj)
    {
        return obj.GetComponentInChildren<Button>();
    }

    /// <summary>
    /// Returns the Button on the character's target indicator rather than on the character object.
    /// </summary>
    private Button GetObjButtonIndicator(GameObject obj)
    {
        return obj.GetComponent<BattleActionManager>().GetIndicator().GetComponent<Button>();
    }

    public void SetTarget(GameObject obj)
    {
        obj.GetComponent<BattleTargetManager>().SetTarget();
    }

    /// <summary>
    /// Rebuilds the shortcut console from scratch: the navigation opener, forward enemy cycling,
    /// and with two or more saved characters a character-change entry plus the per-character change
    /// buttons. It then adds the help shortcuts, leaves navigation mode if it is still open and
    /// re-enables the battle screen. CloseNaviGate clears OpenNavigateMode before it calls this
    /// method, so the two do not call each other in a loop.
    /// </summary>
    public void BattleShortCut()
    {
        SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();

        var dungeon = SingletonMonoBehaviour<GameManager>.Ins.questMaster.Quests.Find(qm => qm.ID == _saveData.currentDungeon.qUESTID);

        SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(true);

        SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(_bDUINavigate.GetComponent<BDUINavigateManager>().GetOpenNaviButtonObject() , CALBETEC.UI.ESHORTCUTLAYOUT.TOP_L , SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT , COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_DETAIL.ToString()) , onTouch: () => OpenBDUINavigate());
        SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(_dummyButtonEnemySelect , CALBETEC.UI.ESHORTCUTLAYOUT.TOP_L , SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT , COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SELECTENEMY.ToString()) , onTouch: () => SelectEnemyTarget(true));

        if (_saveData.charaDatas.Count >= 2)
        {
            SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(_DummyButtonShoutCutCharaChange , CALBETEC.UI.ESHORTCUTLAYOUT.TOP_L , SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT , COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BATTLE_CHARACTER_CHANGE.ToString()) , onTouch: () => ActionCharaChange(E_S_DIRECTION.Right));
            SetCharacterChangePanel();
        }

        CreateHelpShortCut();

        if (OpenNavigateMode)
        {
            CloseNaviGate();
        }

        BattleScreenControl(true);
    }

    /// <summary>
    /// Turns on raycasts and input for the CHARASTATUS group and wires each character's change
    /// button to switch to that character's SEQ. The foreach variable is fresh on each iteration in
    /// C# 5 and later, so each lambda captures its own BattleActionManager.
    /// </summary>
    private void SetCharacterChangePanel()
    {
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayTips(2);

        foreach (var b in BCHARs)
        {
            GetCanvasGroup(SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CHARASTATUS)).blocksRaycasts = true;
            GetCanvasGroup(SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CHARASTATUS)).interactable   = true;

            var Ba = b.GetComponent<BattleActionManager>();

            var changeobj = Ba.BCUIStatus.GetComponent<BDUIStatusManager>().GetCharacterChange();
            Ba.BCUIStatus.GetComponent<BDUIStatusManager>().SetCharacterChangePanelRayCast(true);

            GetObjButton(changeobj).RemoveAllAndAddListener(() => ActionCharaChangeWithSpecifiedIndex(Ba.charaData.SEQ));
        }
    }

    /// <summary>
    /// Undoes SetCharacterChangePanel: the group stops blocking raycasts and taking input, and each
    /// change button loses all its listeners. OpenBDUINavigate calls this so the panel is inactive
    /// while navigating.
    /// </summary>
    public void DelCharacterChangePanel()
    {
        foreach (var b in BCHARs)
        {
            GetCanvasGroup(SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CHARASTATUS)).blocksRaycasts = false;
            GetCanvasGroup(SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CHARASTATUS)).interactable   = false;

            var Ba = b.GetComponent<BattleActionManager>();

            var changeobj = Ba.BCUIStatus.GetComponent<BDUIStatusManager>().GetCharacterChange();
            Ba.BCUIStatus.GetComponent<BDUIStatusManager>().SetCharacterChangePanelRayCast(false);

            GetObjButton(changeobj).onClick.RemoveAllListeners();

        }
    }

    /// <summary>
    /// Moves the target to the next live enemy (isForward) or the previous one, in LiveEnemySEQs
    /// order, wrapping at both ends. It does nothing while StartActionFlg is set or when at most
    /// one enemy is alive. Example: with three live enemies and the target at index 0, forward
    /// gives 1 and backward gives (0 - 1 + 3) % 3 = 2.
    /// </summary>
    private void SelectEnemyTarget(bool isForward)
    {
        if (StartActionFlg) return; 

        SingletonMonoBehaviour<UtilityManager>.Ins.AwayTips(2);

        if (LiveEnemySEQs.Count <= 1)
        {
            Debug.Log($"=< SelectEnemyTargetNot Select Enemy {LiveEnemySEQs.Count}");
            return;
        }

        var currentIndex = LiveEnemySEQs.FindIndex(le => le.SEQ == TempBattleData.CTEnemySEQ);

        if (currentIndex != -1)
        {
            int nextIndex;

            if (isForward)
            {
                nextIndex = (currentIndex + 1) % LiveEnemySEQs.Count;
            }
            else
            {
                nextIndex = (currentIndex - 1 + LiveEnemySEQs.Count) %
                            LiveEnemySEQs.Count;
            }

            var nextEnemy = TempBattleData.EnemyDatas.Find(ed => ed.charaData.SEQ == LiveEnemySEQs[nextIndex].SEQ);

            if (nextEnemy != null)
            {
                // The new target is set on its BattleTargetManager and its indicator button takes
                // UI focus. The panels are then highlighted again with user true, which can run
                // the target tutorial check.
                nextEnemy.BCHARENEMY.GetComponent<BattleTargetManager>().SetTarget();
                nextEnemy.BCHARENEMY.GetComponent<BattleActionManager>().GetIndicator().GetComponent<Button>().Select();
                SetTargetBoard(nextEnemy.BCHARENEMY , true);
            }
        }
        else if (LiveEnemySEQs.Count > 0)
        {
            // If the current target is not among the live enemies, for example after it died,
            // forward picks the first live enemy and backward picks the last.
            var index = isForward
                ? 0
                : LiveEnemySEQs.Count - 1;
            var defaultTarget = TempBattleData.EnemyDatas.Find(ed => ed.charaData.SEQ == LiveEnemySEQs[index].SEQ);

            if (defaultTarget != null)
            {
                defaultTarget.BCHARENEMY.GetComponent<BattleTargetManager>().SetTarget();
                defaultTarget.BCHARENEMY.GetComponent<BattleActionManager>().GetIndicator().GetComponent<Button>().Select();
                SetTargetBoard(defaultTarget.BCHARENEMY , true);
            }
        }
    }

    /// <summary>
    /// Removes the target highlight from every enemy status panel that still exists.
    /// </summary>
    private void HideTargetBoard()
    {
        TempBattleData.EnemyDatas.ForEach(e =>
                                          {
                                              if (e.B_STATUS != null)
                                              {
                                                  e.B_STATUS.GetComponent<BUIEnemyStatusPanelManager>().SetTarget(false);
                                              }
                                          });
    }

    /// <summary>
    /// A true value makes the next user target selection in SetTargetBoard skip the target tutorial
    /// check; SetTargetBoard then clears it. CloseNaviGate passes true.
    /// </summary>
    public void SwitchItemFLG(bool flg)
    {
        _itemClose = flg;
    }

    /// <summary>
    /// Highlights the status panel of the enemy whose SEQ matches obj's character and clears the
    /// rest. For user selections, the target tutorial check runs only when the command UI exists,
    /// its remaining MP is 0 and _itemClose is false. Every user call resets _itemClose afterwards.
    /// </summary>
    private void SetTargetBoard(GameObject obj , bool user = false)
    {
        if (user)
        {
            if (_bUiBattleCommand != null && _bUiBattleCommand.GetComponent<BUICommandManager>().GetRemainigMP() == 0 && !_itemClose)
            {
                CheckTutorial_Target();
            }

            _itemClose = false;
        }

        TempBattleData.EnemyDatas.ForEach(e =>
                                          {
                                              if (e.charaData.SEQ == obj.GetComponent<BattleActionManager>().charaData.SEQ)
                                              {
                                                  if (e.B_STATUS != null)
                                                  {
                                                      e.B_STATUS.GetComponent<BUIEnemyStatusPanelManager>().SetTarget();
                                                  }
                                              }
                                              else
                                              {
                                                  if (e.B_STATUS != null)
                                                  {
                                                      e.B_STATUS.GetComponent<BUIEnemyStatusPanelManager>().SetTarget(false);
                                                  }
                                              }
                                          });
    }

    /// <summary>
    /// Turns input on or off for the battle screen (only while it is active) and for each
    /// AccseceUIOBJs object (only while the BDUI screen is active), and forces the option button to
    /// the same state. Navigation and camera-pan modes pass false to lock the normal battle UI.
    /// </summary>
    private void BattleScreenControl(bool Flg)
    {
        Debug.Log(" ==> Call BattleScreenControl()" + Flg);

        SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(Flg);

        var obj = SingletonMonoBehaviour<GameManager>.Ins.GetScreenBattle();

        if (obj != null && obj.activeSelf)
        {
            obj.GetComponent<CanvasGroup>().interactable   = Flg;
            obj.GetComponent<CanvasGroup>().blocksRaycasts = Flg;
        }

        obj = SingletonMonoBehaviour<GameManager>.Ins.GetScreenBDUI();

        if (obj != null)
        {
            foreach (var b in AccseceUIOBJs)
            {
                var bdui = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(b);

                if (bdui != null && obj.activeSelf)
                {
                    bdui.GetComponent<CanvasGroup>().interactable   = Flg;
                    bdui.GetComponent<CanvasGroup>().blocksRaycasts = Flg;

                }
            }
        }
    }

    /// <summary>
    /// Returns null when obj is null; otherwise returns the object's CanvasGroup, which is also
    /// null if it has none.
    /// </summary>
    private CanvasGroup GetCanvasGroup(GameObject obj)
    {
        return obj?.GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// The command prefab and the character-change panel are removed before the OpenNavigateMode
    /// check. A repeat call while navigation is already open therefore still clears them but builds
    /// nothing.
    /// </summary>
    public void OpenBDUINavigate(GameObject TargetObject = null)
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);

        DelCommandPrefab();
        DelCharacterChangePanel();

        if (OpenNavigateMode) return;

        OpenNavigateMode = true;

        var opennavi = new BDUINavigateManager_In();

        opennavi.EndEvent        = new UnityEvent();
        opennavi.NaviObjects     = new List<GameObject>();
        opennavi.AccseceUIOBJs   = _accseceDetailScreenUIOBJs;

        CleanOnSelectEnemyTarget();

        if (EnemyNavigateList != null)
        {
            EnemyNavigateList.Select(GetObjButton).SetCleanNavigation();
        }

        opennavi.EndEvent.AddListener(CloseNaviGate);
        opennavi.EventSystemTarget = EventSystem.current.currentSelectedGameObject;

        // Enemy groups are sorted by their character's world x, so the list runs left to right on
        // screen, with behavior objects before buff/debuff objects within each enemy. After them
        // come the player buff/debuff objects, the amulets (outside the tutorial) and the lantern
        // ability panel (when the ability is available and one is set).
        var enemyDataGroups = new List<NaviPos>();
        
        foreach (var e in TempBattleData.EnemyDatas)
        {
            if (e.B_STATUS != null)
            {
                e.B_STATUS.GetComponent<BUIEnemyStatusPanelManager>().EnableCustamButton(true);

                var obj   = new NaviPos();
                obj.XPos  = e.BCHARENEMY.GetComponent<Transform>().position.x;
                obj.Objs.AddRange(e.B_STATUS.GetComponent<BUIEnemyStatusPanelManager>().GetBehaviorObjects());
                obj.Objs.AddRange(e.B_STATUS.GetComponent<BUIEnemyStatusPanelManager>().GetBuffDebuffObjects());

                // Without an explicit TargetObject, focus starts on the first object of the
                // current target enemy, if that enemy has any.
                if (TargetObject == null && e.charaData.SEQ == TempBattleData.CTEnemySEQ && obj.Objs.Count != 0)
                {
                    TargetObject = obj.Objs[0];
                }

                enemyDataGroups.Add(obj);

            }
        }
        
        enemyDataGroups.Sort( (a, b) =>  a.XPos.CompareTo( b.XPos));

        foreach (var e in enemyDataGroups)
        {
            opennavi.NaviObjects.AddRange(e.Objs);
        }

        foreach (var b in BCHARs)
        {
            var Ba = b.GetComponent<BattleActionManager>();

            if (Ba.BCUIStatus.GetComponent<BDUIStatusManager>().GetBuffDebuffObjects() != null)
            {
                Ba.BCUIStatus.GetComponent<BDUIStatusManager>().EnableCustamButton(true);
                opennavi.NaviObjects.AddRange(Ba.BCUIStatus.GetComponent<BDUIStatusManager>().GetBuffDebuffObjects());
            }
        }

        if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsTutorial())
        {
            var amulets = _bDUAmulet.GetComponent<BDUIAmuletManager>().GetAmuletObjects();
            opennavi.NaviObjects.AddRange(amulets);
        }

        if (SingletonMonoBehaviour<UtilityManager>.Ins.CheckLanternAbility() && _saveData.ELANTANABILITYID != LANTAN.ELANTANABILITYID.NONE)
        {
            opennavi.NaviObjects.Add(SingletonMonoBehaviour<LANTAN.BDUILantanManager>.Ins.AbilityDiscriptionPanel());
        }

        // With nothing to navigate, enemy selection is rewired and focus goes back to the object
        // that was selected before opening. CloseNaviGate then restores the normal screen and
        // clears the OpenNavigateMode set above.
        if (opennavi.NaviObjects.Count == 0)
        {
            OnSelectEnemyTarget();
            EnemyButtonNavi();
            EventSystem.current.SetSelectedGameObject(opennavi.EventSystemTarget);
            CloseNaviGate();
            return;
        }

        // slot becomes the index of TargetObject in the list, or -1 when the object is not in it.
        // With no TargetObject, slot keeps the default of BDUINavigateManager_In.
        if (TargetObject != null)
        {
            var slot = -1;

            for (var i = 0; i < opennavi.NaviObjects.Count; i++)
            {
                if (opennavi.NaviObjects[i] == TargetObject)
                {
                    slot = i;
                    break;
                }
            }

            opennavi.slot = slot;
        }

        // While navigating, the battle screen is locked, the item and menu panels are hidden and
        // enemy cycling is disabled. CloseNaviGate, registered as EndEvent, reverses each of
        // these.
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointerMain();

        BattleScreenControl(false);
        _bDUiItem.SetActive(false);
        _bDUIMenu.SetActive(false);

        opennavi.BallteFLG = true;

        SingletonMonoBehaviour<BDUIAmuletManager>.Ins.SetTouchAmulet();

        SingletonMonoBehaviour<BDUINavigateManager>.Ins.OpenNavigateMode(opennavi);

        EnableEnemySelect(false);

        _tutorialOpenNavigate?.Invoke();
    }

    private void EnableEnemySelect(bool Flg)
    {
        GetCanvasGroup(_buttonEnemySelectLeft).interactable  = Flg;
        GetCanvasGroup(_buttonEnemySelectRight).interactable = Flg;
    }

    /// <summary>
    /// Locks the item UI when any battle character has an ITEM_LOCK buff/debuff, and unlocks it
    /// otherwise.
    /// </summary>
    public void CheckItemLock()
    {
        var flg = false;

        foreach (var b in BCHARs)
        {
            if (b.GetComponent<BattleActionManager>().charaData.BuffDEBuffs.FindIndex(bd => bd.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.ITEM_LOCK) != -1)
            {
                flg = true;
                break;
            }
        }

        if (flg)
        {
            _bDUiItem.GetComponent<BDUIItemManager>().SetLock(true);
        }
        else
        {
            _bDUiItem.GetComponent<BDUIItemManager>().SetLock(false);
        }
    }

    /// <summary>
    /// Ends navigation mode and restores the battle UI. OpenNavigateMode is cleared before
    /// BattleShortCut, which would otherwise call back into this method. Enemy cycling is switched
    /// off at the start and turned back on only as the last step, after buttons and focus are
    /// rewired.
    /// </summary>
    private void CloseNaviGate()
    {
        EnableEnemySelect(false);

        foreach (var e in TempBattleData.EnemyDatas)
        {
            if (e.B_STATUS != null)
            {
                e.B_STATUS.GetComponent<BUIEnemyStatusPanelManager>().EnableCustamButton(false);
            }
        }

        foreach (var b in BCHARs)
        {
            var Ba = b.GetComponent<BattleActionManager>();

            if (Ba.BCUIStatus.GetComponent<BDUIStatusManager>().GetBuffDebuffObjects() != null)
            {
                Ba.BCUIStatus.GetComponent<BDUIStatusManager>().EnableCustamButton(false);
            }
        }

        OpenNavigateMode = false;
        BattleShortCut();

        _bDUiItem.SetActive(true);

        if (!_hiddenMenuFlg)
        {
            _bDUIMenu.SetActive(true);
        }

        OnSelectEnemyTarget();
        EnemyButtonNavi();
        // Passing true makes the next user target change skip the target tutorial check.
        SwitchItemFLG(true);
        UpdateCommand(false , true);
        SingletonMonoBehaviour<BDUIAmuletManager>.Ins.SetNavigate();
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
        SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();

        GetObjButton(_bDUINavigate.GetComponent<BDUINavigateManager>().GetOpenNaviButtonObject()).RemoveAllAndAddListener(() => OpenBDUINavigate());

        // Focus returns to the current target if it is alive, and otherwise to the first SEQ in
        // LiveOrderSEQs. BCHARENEMYs is indexed by SEQ here, so its order must match the enemies'
        // SEQ values.
        var enemy = TempBattleData.EnemyDatas.Find(ed => ed.charaData.SEQ == TempBattleData.CTEnemySEQ);

        if (enemy != null && !enemy.charaData.DeathFlg)
        {
            GetObjButton(BCHARENEMYs[TempBattleData.CTEnemySEQ]).Select();
        }
        else
        {
            GetObjButton(BCHARENEMYs[TempBattleData.LiveOrderSEQs[0].Seq]).Select();
        }


        _tutorialCloseNavigate?.Invoke();
        EnableEnemySelect(true);
    }

    /// <summary>
    /// Enters camera-pan mode unless PANCameraFlg is already set. It locks the battle UI, hides the
    /// item panel, records the selected UI object for the camera manager and registers
    /// EndPanCameraControl as the end callback.
    /// </summary>
    private void StartPanCameraControl()
    {
        if (!PANCameraFlg)
        {
            var camera = new BDUICameraControlManager_In();

            camera.EndEvent         = new UnityEvent();
            camera.EndEvent.AddListener(EndPanCameraControl);
            camera.EventSystemTarget = EventSystem.current.currentSelectedGameObject;

            BattleScreenControl(false);
            _bDUiItem.SetActive(false);

            OnBattleScreen();
            SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(false);

            SingletonMonoBehaviour<BDUICameraControlManager>.Ins.StartCameraControl(camera);
        }
    }

    /// <summary>
    /// Reverses StartPanCameraControl: unlocks the battle UI, shows the item panel again and
    /// rebuilds the shortcut console.
    /// </summary>
    private void EndPanCameraControl()
    {
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
        _bDUiItem.SetActive(true);

        BattleScreenControl(true);
        OnBattleScreen();
        BattleShortCut();
        SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(true);

    }

    /// <summary>
    /// Selecting an enemy's button makes that enemy the target through OnTargetCharacter with user
    /// true. Each listener captures its own enemy, and RemoveAllAndAddListenerOnSelect keeps repeat
    /// calls from stacking listeners.
    /// </summary>
    private void OnSelectEnemyTarget()
    {
        foreach (var enemy in TempBattleData.EnemyDatas)
        {
            GetObjButton(enemy.BCHARENEMY).GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => OnTargetCharacter(enemy.BCHARENEMY , true));
        }
    }
}
