/*
 * Decides whether a player character earns a follow-up action right after its current one, and
 * builds and queues that action in the battle sequence. DoExtraAction picks the kind of follow-up
 * from the action just taken, the character's deck and its buffs. It then builds a SelectMagic for
 * it, inserts it into ActionCoSEQ.ASEQ at _actionControllCount and plays the announcement text,
 * effects and sounds. It reads shared battle state from the BattleManager and GameManager
 * singletons and from class fields such as _actionControllCount, _prevSEQ, _currentMagic and
 * _magicSlotData. WaitForIt returns the character to its idle pose after a hit, and the
 * Event_DashFX overloads spawn dash particle effects parented to the BattleManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AUDIO;
using BU;
using CHAR;
using COMDATA;
using DG.Tweening;
using MAGIC;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;


namespace AM
{
    public partial class BattleActionManager : MonoBehaviour
    {
        /// <summary>
        /// The entry at _actionControllCount - 1 is treated as the action just taken, and the
        /// follow-up is inserted at _actionControllCount so it runs next. Every early return leaves
        /// ASEQ untouched. `end` turns on the buff-driven sword-style follow-ups, which are
        /// considered only when no deck-based or star follow-up was chosen.
        /// </summary>
        public void DoExtraAction(bool end = false)
        {
            // In skip mode no follow-up is queued and no effects are played.
            if (SingletonMonoBehaviour<BattleManager>.Ins.Skip) return;

            // A stunned or paralysed character gets no follow-up.
            if (PStunFlg || _paralize)
            {
                return;
            }

            // Only player characters can earn follow-ups through this method.
            if (charaData.eCHARATYPE == ECHARATYPE.ENEMY)
            {
                return;
            }

            // With no living enemies left there is nothing for a follow-up to hit.
            if (SingletonMonoBehaviour<BattleManager>.Ins.LiveEnemySEQs.Count == 0)
            {
                return;
            }

            if (ActionCoSEQ.ASEQ.Count == 0)
            {
                return;
            }

            // This return also blocks the star and sword checks below, so every kind of follow-up
            // needs the source slot to carry an ExMagic.
            if (ActionCoSEQ.ASEQ[_actionControllCount - 1].magicSlotData.ExMagic == null) return;

            // The magic's own EXACTION wins. The ExMagic's eSINGULAR is read only when EXACTION is
            // NONE, and an eSINGULAR value outside the three EX_ACTION kinds leaves the type at
            // NONE.
            var currentExType = ActionCoSEQ.ASEQ[_actionControllCount - 1].magic.EXACTION;

            if (currentExType == EEXACTION.NONE)
            {
                if (ActionCoSEQ.ASEQ[_actionControllCount - 1].magicSlotData.ExMagic.eSINGULAR ==
                    ESINGULAR.EX_ACTION_NORMAL)
                {
                    currentExType = EEXACTION.NORMAL;
                }
                else if (ActionCoSEQ.ASEQ[_actionControllCount - 1].magicSlotData.ExMagic.eSINGULAR ==
                         ESINGULAR.EX_ACTION_BLOCK)
                {
                    currentExType = EEXACTION.BLOCK;
                }
                else if (ActionCoSEQ.ASEQ[_actionControllCount - 1].magicSlotData.ExMagic.eSINGULAR ==
                         ESINGULAR.EX_ACTION_MAGIC)
                {
                    currentExType = EEXACTION.MAGIC;
                }
            }

            // activeMagicindex ends at the first deck card that fits the follow-up type, because
            // the loop breaks before incrementing once a card matches.
            var activeMagicindex = 0;
            var availableMagic = false;

            if (charaData.PlayerData.CurrentDeck.Count != 0)
            {
                foreach (var data in charaData.PlayerData.CurrentDeck)
                {
                    var tmagic =
                        SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == data.EMAGICID);

                    // Matching rules: NORMAL needs a normal-element card with no main kind, BLOCK
                    // needs a block card, and MAGIC accepts any card with no main kind or, when
                    // the current magic is MG_LX_BIG_HITODUKI, any MAGE_BICKSLOW card. Example:
                    // for the deck [block card, normal card] with type NORMAL, index 0 fails, the
                    // index moves to 1, and that card matches.
                    switch (currentExType)
                    {
                        case EEXACTION.NORMAL:
                            if (tmagic.ELEMENT == EELEMENT.NORMAL && tmagic.MAIN_MAGICKIND == EMAGICKIND.NONE)
                                availableMagic = true;
                            break;
                        case EEXACTION.BLOCK:
                            if (tmagic.MAIN_MAGICKIND == EMAGICKIND.BLOCK)
                                availableMagic = true;
                            break;
                        case EEXACTION.MAGIC:
                            if (tmagic.MAIN_MAGICKIND == EMAGICKIND.NONE)
                                availableMagic = true;
                            if (_currentMagic.ID == EMAGICID.MG_LX_BIG_HITODUKI &&
                                tmagic.ELEMENT == EELEMENT.MAGE_BICKSLOW)
                                availableMagic = true;

                            break;
                    }

                    if (availableMagic)
                    {
                        break;
                    }

                    activeMagicindex++;
                }
            }

            // Deck-driven follow-ups need a fitting card. With an empty deck or no match the type
            // falls back to NONE, so the star and sword checks below get their chance.
            if (!availableMagic) currentExType = EEXACTION.NONE;

            #region 絆専用追撃

            BUFFDEBUFF bd_star = null;

            // The star follow-up is only for CH_Lucy, only when no deck follow-up was found, and
            // only after a normal-element magic with no main kind.
            if (charaData.PlayerData.eCHARAID == CHAR.ECHARAID.CH_Lucy
                && currentExType == EEXACTION.NONE
                && ActionCoSEQ.ASEQ[_actionControllCount - 1].magic.ELEMENT == EELEMENT.NORMAL
                && ActionCoSEQ.ASEQ[_actionControllCount - 1].magic.MAIN_MAGICKIND == EMAGICKIND.NONE)
            {
                // The first buff with one of the ten star IDs and a non-zero TURN is chosen.
                foreach (var bd in charaData.BuffDEBuffs)
                {
                    if ((bd.ID == EBUFFDEBUFFID.BD_ExCapricorn
                         || bd.ID == EBUFFDEBUFFID.BD_ExAquarius
                         || bd.ID == EBUFFDEBUFFID.BD_ExAries
                         || bd.ID == EBUFFDEBUFFID.BD_ExBargo
                         || bd.ID == EBUFFDEBUFFID.BD_ExCancer
                         || bd.ID == EBUFFDEBUFFID.BD_ExGemini
                         || bd.ID == EBUFFDEBUFFID.BD_ExLeo
                         || bd.ID == EBUFFDEBUFFID.BD_ExSajitarius
                         || bd.ID == EBUFFDEBUFFID.BD_ExScorpion
                         || bd.ID == EBUFFDEBUFFID.BD_ExTaurus) && bd.TURN != 0)
                    {
                        //追撃処理！
                        currentExType = EEXACTION.STAR;
                        bd_star = bd;
                    }

                    // The type was NONE on entry to this loop, so this is true only right after a
                    // match. Only the matched buff has its TURN zeroed, which spends it so it
                    // cannot trigger again.
                    if (currentExType != EEXACTION.NONE)
                    {
                        bd.TURN = 0;
                        break;
                    }
                }
            }

            #endregion

            #region ストライクソード

            BUFFDEBUFF bd_sword = null;
            // A quick existence check over the buff list runs before the full scan below.
            if (charaData.BuffDEBuffs.FindIndex(b =>
                    b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_ICE ||
                    b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_NAKAGAMI ||
                    b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_TENRIN ||
                    b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_YUZETSU ||
                    b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.EXATTACK_ELFMAN ||
                    b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.EXATTACK_THUNDER || b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.EXATTACK_CANA ||
                    b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.EXATTACK_GEMINI) != -1)
            {
                // Sword-style follow-ups are considered only when the caller passes end and
                // nothing else was chosen.
                if (end && currentExType == EEXACTION.NONE)
                {
                    foreach (var bd in charaData.BuffDEBuffs)
                    {
                        if (bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_ICE ||
                            bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_NAKAGAMI ||
                            bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_TENRIN ||
                            bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_YUZETSU ||
                            bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.EXATTACK_GEMINI ||
                            bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.EXATTACK_ELFMAN ||
                            bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.EXATTACK_THUNDER || bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.EXATTACK_CANA)

                        {
                            // A buff already marked ExUse, or one with TURN 0, is skipped. The
                            // first eligible buff is taken and marked ExUse, so each buff triggers
                            // at most one follow-up while that flag stays set.
                            if (!bd.ExUse && bd.TURN != 0)
                            {
                                // Thunder, Elfman and Cana buffs get their own follow-up kinds.
                                // The sword buffs and GEMINI all fall to SWORD.
                                switch (bd.vALUTYPE)
                                {
                                    case EVALUTYPE_BUFFDEBUFF.EXATTACK_THUNDER:
                                        currentExType = EEXACTION.THUNDER;
                                        break;
                                    case EVALUTYPE_BUFFDEBUFF.EXATTACK_ELFMAN:
                                        currentExType = EEXACTION.TAKEOVER;
                                        break;
                                    case EVALUTYPE_BUFFDEBUFF.EXATTACK_CANA:
                                        currentExType = EEXACTION.CANA;
                                        break;
                                    default:
                                        currentExType = EEXACTION.SWORD;
                                        break;
                                }

                                bd_sword = bd;
                                bd.ExUse = true;
                                break;
                            }
                        }
                    }
                }
            }

            #endregion


            // With no follow-up chosen, the method ends before any action is built or any effect
            // is played.
            if (currentExType == EEXACTION.NONE)
            {
                return;
            }

            // ms becomes the slot for the new action, magicData holds the deck card being copied,
            // and SM is the entry that gets inserted into ASEQ.
            var ms = new MagicSlotData();
            var magicData = new MagicSlotData();
            var SM = new SelectMagic();

            switch (currentExType)
            {
                case EEXACTION.NORMAL:
                case EEXACTION.BLOCK:
                case EEXACTION.MAGIC:

                    // NORMAL, BLOCK and MAGIC survive only when a card matched, because a failed
                    // scan resets the type to NONE. So in practice this branch always has a card.
                    if (availableMagic)
                    {
                        // The card's fields are copied into a fresh slot with Turn 0, AnimationFlg
                        // on and the acting character's SEQ. The card is then removed from the
                        // deck, so the follow-up uses it up.
                        magicData = charaData.PlayerData.CurrentDeck[activeMagicindex];

                        ms.EMAGICID = magicData.EMAGICID;
                        ms.Value = magicData.Value;
                        ms.Count = magicData.Count;
                        ms.Turn = 0;
                        ms.ExMagic = magicData.ExMagic;
                        ms.EmptyFlg = false;
                        ms.AnimationFlg = true;
                        ms.Seq = charaData.SEQ;
                        ms.UID = magicData.UID;
                        ms.ex = magicData.ex;

                        charaData.PlayerData.CurrentDeck.RemoveAt(activeMagicindex);

                        SM.magic = new Magic();
                        SM.magic = _magicMaster.MAGICs.Find(mg => mg.ID == ms.EMAGICID)
                            .CloneMagic(ms.ExMagic, ms.ex);
                        SM.currentTarget = charaData.eCHARATYPE;
                        SM.currentTarget = ECHARATYPE.ENEMY;

                        // A non-attack source uses the latest enemy cursor target. An attack
                        // reuses _prevSEQ so the follow-up hits the same enemy.
                        if (_currentMagic.TYPE != EMAGICTYPE.ATTACK)
                        {
                            Debug.Log("---攻撃じゃないので最新ターゲットにする");
                            SM.CTEnemySEQ =
                                SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData
                                    .CTEnemySEQ;
                        }
                        else
                        {
                            // Bounds check example: with 3 enemies, a _prevSEQ of 3 fails (3 <= 3)
                            // and the cursor target is used, while a _prevSEQ of 2 is kept.
                            if (SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs.Count <= _prevSEQ)
                            {
                                Debug.Log("不正ターゲット:" + _prevSEQ);
                                SM.CTEnemySEQ =
                                    SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData
                                        .CTEnemySEQ;
                            }
                            else
                            {
                                SM.CTEnemySEQ = _prevSEQ;
                            }
                        }


                        SM.CTPartySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTPartySEQ;

                        // Heal and block follow-ups are redirected to the acting character itself.
                        switch (SM.magic.MAIN_MAGICKIND)
                        {
                            case EMAGICKIND.HEAL:
                            case EMAGICKIND.BLOCK:
                                SM.CTPartySEQ = charaData.SEQ;
                                SM.currentTarget = ECHARATYPE.PLAYER;
                                break;
                        }

                        SM.magicSlotData = new MagicSlotData();
                        SM.magicSlotData = ms;
                        SM.exMagic = ms.ExMagic;
                    }
                    else return;

                    break;

                case EEXACTION.STAR:

                    // Each of the ten IDs accepted by the star check has a case here, so EMAGICID
                    // is always set to the matching MG_Ex magic.
                    switch (bd_star.ID)
                    {
                        case EBUFFDEBUFFID.BD_ExLeo:
                            ms.EMAGICID = EMAGICID.MG_ExLeo;
                            break;
                        case EBUFFDEBUFFID.BD_ExAquarius:
                            ms.EMAGICID = EMAGICID.MG_ExAquarius;
                            break;
                        case EBUFFDEBUFFID.BD_ExAries:
                            ms.EMAGICID = EMAGICID.MG_ExAries;
                            break;
                        case EBUFFDEBUFFID.BD_ExBargo:
                            ms.EMAGICID = EMAGICID.MG_ExBargo;
                            break;
                        case EBUFFDEBUFFID.BD_ExCancer:
                            ms.EMAGICID = EMAGICID.MG_ExCancer;
                            break;
                        case EBUFFDEBUFFID.BD_ExGemini:
                            ms.EMAGICID = EMAGICID.MG_ExGemini;
                            break;
                        case EBUFFDEBUFFID.BD_ExSajitarius:
                            ms.EMAGICID = EMAGICID.MG_ExSajitarius;
                            break;
                        case EBUFFDEBUFFID.BD_ExScorpion:
                            ms.EMAGICID = EMAGICID.MG_ExScorpion;
                            break;
                        case EBUFFDEBUFFID.BD_ExTaurus:
                            ms.EMAGICID = EMAGICID.MG_ExTaurus;
                            break;
                        case EBUFFDEBUFFID.BD_ExCapricorn:
                            ms.EMAGICID = EMAGICID.MG_ExCapricorn;
                            break;
                    }

                    // Star slots are built from nothing: zero value and count, an empty ExMagic
                    // and the fixed UID 999. The magic is cloned with false rather than the slot's
                    // ex flag.
                    ms.Value = 0;
                    ms.Count = 0;
                    ms.Turn = 0;
                    ms.ExMagic = new ExMagic();
                    ms.EmptyFlg = false;
                    ms.AnimationFlg = true;
                    ms.Seq = charaData.SEQ;
                    ms.UID = 999;

                    SM.magic = new Magic();
                    SM.magic = _magicMaster.MAGICs.Find(mg => mg.ID == ms.EMAGICID)
                        .CloneMagic(ms.ExMagic, false);
                    SM.currentTarget = charaData.eCHARATYPE;
                    SM.currentTarget = ECHARATYPE.ENEMY;

                    // Unlike the deck path, the star follow-up keeps _prevSEQ whenever it is in
                    // range, whatever the source magic's type.
                    if (SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs.Count <= _prevSEQ)
                    {
                        Debug.Log("不正ターゲット:" + _prevSEQ);
                        SM.CTEnemySEQ =
                            SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData
                                .CTEnemySEQ;
                    }
                    else
                    {
                        SM.CTEnemySEQ = _prevSEQ;
                    }


                    SM.CTPartySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTPartySEQ;
                    SM.magicSlotData = new MagicSlotData();
                    SM.magicSlotData = ms;
                    SM.exMagic = ms.ExMagic;

                    break;

                case EEXACTION.SWORD:

                    // The sword follow-up's magic is the EXATTACK_ID that the buff master lists
                    // for the triggering buff's ID. The rest of the slot is built the same way as
                    // the star slot.
                    ms.EMAGICID = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs
                        .Find(b => b.ID == bd_sword.ID)
                        .EXATTACK_ID;
                    ms.Value = 0;
                    ms.Count = 0;
                    ms.Turn = 0;
                    ms.ExMagic = new ExMagic();
                    ms.EmptyFlg = false;
                    ms.AnimationFlg = true;
                    ms.Seq = charaData.SEQ;
                    ms.UID = 999;

                    SM.magic = new Magic();
                    SM.magic = _magicMaster.MAGICs.Find(mg => mg.ID == ms.EMAGICID)
                        .CloneMagic(ms.ExMagic, false);
                    SM.currentTarget = charaData.eCHARATYPE;
                    SM.currentTarget = ECHARATYPE.ENEMY;

                    if (SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs.Count <= _prevSEQ)
                    {
                        Debug.Log("不正ターゲット:" + _prevSEQ);
                        SM.CTEnemySEQ =
                            SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData
                                .CTEnemySEQ;
                    }
                    else
                    {
                        SM.CTEnemySEQ = _prevSEQ;
                    }

                    SM.CTPartySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTPartySEQ;
                    SM.magicSlotData = new MagicSlotData();
                    SM.magicSlotData = ms;
                    SM.exMagic = ms.ExMagic;


                    break;

                case EEXACTION.THUNDER:
                case EEXACTION.TAKEOVER:
                case EEXACTION.CANA:

                    // Thunder, Takeover and Cana follow-ups draw a random magic from the current
                    // lacryma's MagicList, not from the deck.
                    var magicsList = new List<MagicSlotData>();

                    switch (currentExType)
                    {
                        case EEXACTION.THUNDER:

                            // Thunder accepts magics of any of the three elements MAGE_FRIED,
                            // MAGE_BICKSLOW or MAGE_EVERGREEN.
                            foreach (var sd in charaData.PlayerData.currentLacryma.MagicList)
                            {
                                var tmagic =
                                    SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m =>
                                        m.ID == sd.EMAGICID);

                                if (tmagic.ELEMENT == EELEMENT.MAGE_FRIED ||
                                    tmagic.ELEMENT == EELEMENT.MAGE_BICKSLOW ||
                                    tmagic.ELEMENT == EELEMENT.MAGE_EVERGREEN)
                                {
                                    Debug.Log("ADD_CARDS_TO_DECK_TOP_RAND_ELEMENT" + sd.EMAGICID);
                                    magicsList.Add(sd);
                                }
                            }


                            break;

                        case EEXACTION.CANA:

                            foreach (var sd in charaData.PlayerData.currentLacryma.MagicList)
                            {
                                var tmagic =
                                    SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m =>
                                        m.ID == sd.EMAGICID);
                                // Cana accepts MAGE_CANA magics except MG_GI_CANA_ENGO.
                                if (tmagic.ELEMENT == EELEMENT.MAGE_CANA && tmagic.ID != EMAGICID.MG_GI_CANA_ENGO)
                                {
                                    Debug.Log("ADD_CARDS_TO_DECK_TOP_RAND_ELEMENT" + sd.EMAGICID);
                                    magicsList.Add(sd);
                                }
                            }

                            break;

                        case EEXACTION.TAKEOVER:

                            foreach (var sd in charaData.PlayerData.currentLacryma.MagicList)
                            {
                                var tmagic =
                                    SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m =>
                                        m.ID == sd.EMAGICID);

                                // Takeover accepts only MAGE_ELFMAN magics.
                                if (tmagic.ELEMENT == EELEMENT.MAGE_ELFMAN)
                                {
                                    Debug.Log("ADD_CARDS_TO_DECK_TOP_RAND_ELEMENT" + sd.EMAGICID);
                                    magicsList.Add(sd);
                                }
                            }

                            break;
                    }

                    // An empty candidate pool ends the method without inserting anything. The
                    // buff's ExUse flag set above stays set.
                    if (magicsList.Count() > 0)
                    {
                        var materialnum = magicsList.Count;
                        // This loop runs exactly once, so one candidate is picked.
                        for (int i = 0; i < 1; i++)
                        {
                            // rand indexes the candidate list, and materialnum bounds it.
                            int rand = CALBETECRandom.Range(0, materialnum);

                            // OriginalUID ties the generated slot to the slot that triggered it,
                            // or takes 999999 when there is no such slot.
                            if (_magicSlotData != null)
                            {
                                ms.OriginalUID = _magicSlotData.UID;
                            }
                            else
                            {
                                ms.OriginalUID = 999999;
                            }

                            // The UID comes from the player's UID source offset by 4000.
                            ms.UID = charaData.PlayerData.GetMagicUid() + 4000;
                            ms.EMAGICID = magicsList[rand].EMAGICID;

                            ms.Seq = charaData.SEQ;
                            ms.Count = magicsList[rand].Count;
                            ms.Turn = 0;
                            ms.Value = magicsList[rand].Value;
                            ms.ExMagic = magicsList[rand].ExMagic;
                            ms.EMAGICID = magicsList[rand].EMAGICID;
                            ms.ex = magicsList[rand].ex;
                        }
                    }
                    else return;

                    ms.EmptyFlg = false;
                    ms.AnimationFlg = true;

                    SM.magic = new Magic();
                    SM.magic = _magicMaster.MAGICs.Find(mg => mg.ID == ms.EMAGICID)
                        .CloneMagic(ms.ExMagic, ms.ex);
                    SM.currentTarget = ECHARATYPE.ENEMY;

                    Debug.Log("---追撃元の魔法は:" + _currentMagic.ID);

                    // Targets are chosen with the same rule as the deck path: the cursor target
                    // for non-attack sources, otherwise _prevSEQ when it is in range.
                    if (_currentMagic.TYPE != EMAGICTYPE.ATTACK)
                    {
                        Debug.Log("---攻撃じゃないので最新ターゲットにする");
                        SM.CTEnemySEQ =
                            SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData
                                .CTEnemySEQ;
                    }
                    else
                    {
                        if (SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs.Count <= _prevSEQ)
                        {
                            Debug.Log("不正ターゲット:" + _prevSEQ);
                            SM.CTEnemySEQ =
                                SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData
                                    .CTEnemySEQ;
                        }
                        else
                        {
                            SM.CTEnemySEQ = _prevSEQ;
                        }
                    }


                    SM.CTPartySEQ = SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.CTPartySEQ;

                    switch (SM.magic.MAIN_MAGICKIND)
                    {
                        case EMAGICKIND.HEAL:
                        case EMAGICKIND.BLOCK:
                            SM.CTPartySEQ = charaData.SEQ;
                            SM.currentTarget = ECHARATYPE.PLAYER;
                            break;
                    }

                    // Buff and debuff magics forced onto the party or onto self are redirected to
                    // the acting character, on top of the heal and block redirect above.
                    switch (SM.magic.TYPE)
                    {
                        case EMAGICTYPE.DEBUFF:
                        case EMAGICTYPE.BUFF:
                            if (SM.magic.eFORCETARGET == EFORCETARGET.FORCEPARTYTARGET ||
                                SM.magic.eFORCETARGET == EFORCETARGET.FORCESELFTARGET)
                            {
                                SM.CTPartySEQ = charaData.SEQ;
                                SM.currentTarget = ECHARATYPE.PLAYER;
                            }

                            break;
                    }

                    SM.magicSlotData = new MagicSlotData();
                    SM.magicSlotData = ms;
                    SM.exMagic = ms.ExMagic;
                    break;
            }


            // Inserting shifts the later entries back by one. Example: ASEQ [A, B] with
            // _actionControllCount 1 becomes [A, X, B], so X runs right after A.
            ActionCoSEQ.ASEQ.Insert(_actionControllCount, SM);

            // Non-star follow-ups show the generic extra-action text and a short hit stop. The
            // star follow-up uses its own text and passes NONE and 0.4f to PopOther, with no hit
            // stop.
            if (currentExType != EEXACTION.STAR)
            {
                var extraActionMessage =
                    SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT,
                        ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXTRA_ACTION.ToString());
                StartCoroutine(PopOther(charaData.eCHARATYPE, charaData.SEQ, extraActionMessage));

                StartCoroutine(CoHitStop(0.025f));
            }
            else
            {
                var extraActionMessage =
                    SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT,
                        ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXTRA_ACTION_STAR.ToString());
                StartCoroutine(PopOther(charaData.eCHARATYPE, charaData.SEQ, extraActionMessage, EMAGICKIND.NONE, 0.4f));
            }

            // The character's action data is flagged as having taken an extra action. The FX, the
            // message naming the inserted magic and two sound effects follow.
            charaData.actionData.ExActionFlg = true;
            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.ExtraActionFX, gameObject.transform, Vector3.zero);

            SingletonMonoBehaviour<BattleManager>.Ins.ShowExActionMessage(_actionControllCount, SM.magic);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_dash);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_twinkl);
        }

        /// <summary>
        /// A coroutine that waits `wait` seconds after a hit, then clears the damage flag, restores
        /// the sprite colour and sends the animator back to its guard or ready pose.
        /// </summary>
        public IEnumerator WaitForIt(float wait = 0.2f)
        {
            // A character already dead when this starts skips the wait and the reset entirely.
            if (charaData.DeathFlg) yield break;
            
            yield return new WaitForSeconds(wait);
            _onDamage = false;

            float opa = 1f;
            // The alpha is 1, or 0.2 when FadeHalf_FLG is set, so a half-faded character stays
            // faded after the flash.
            if (FadeHalf_FLG) opa = 0.2f;
            this.GetComponentInParent<SpriteRenderer>().color = new Color(1f, 1f, 1f, opa);

            // Death is checked again because the character may die during the wait. In that case
            // the colour is restored but no pose trigger is sent.
            if (this.charaData.DeathFlg) yield break;

            // Pending triggers are cleared before setting the new one, so stale triggers cannot
            // override the guard or ready pose.
            if (this.charaData.GuardFlg)
            {
                ResetTriggers(GetComponent<Animator>());
                GetComponent<Animator>().SetTrigger("guard_n");
            }
            else
            {
                Debug.Log("Call Ready");
                ResetTriggers(GetComponent<Animator>());
                GetComponent<Animator>().SetTrigger("ready");
            }
        }

        /// <summary>
        /// With no arguments, C# overload resolution picks this method over the optional-parameter
        /// overload below. It spawns the small dash effect under the BattleManager, 40 units above
        /// the character.
        /// </summary>
        public void Event_DashFX()
        {
            var dash = Instantiate(_dash_S_FxPrefab);
            dash.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.transform, false);
            dash.transform.localPosition = new Vector3(
                this.gameObject.transform.localPosition.x,
                this.gameObject.transform.localPosition.y + 40, 0);
        }

        /// <summary>
        /// `turn` selects the mirrored _R prefabs. `type` picks the size, and adj_x and adj_y nudge
        /// the spawn point.
        /// </summary>
        public void Event_DashFX(bool turn = false, EDASHTYPE type = EDASHTYPE.S, ECHARATYPE eCHARATYPE = ECHARATYPE.PLAYER,
            float adj_x = 0f, float adj_y = 0f)
        {
            GameObject dash = null;
            if (turn)
            {
                // The mirrored prefab is instantiated only if at least one mirrored prefab is
                // assigned.
                if (_dash_S_FxPrefab_R != null || _dash_M_FxPrefab_R != null || _dash_L_Fx_Prefab_R != null ||
                    _dash_M2_FxPrefab_R != null)
                {
                    switch (type)
                    {
                        case EDASHTYPE.S:
                            dash = Instantiate(_dash_S_FxPrefab_R);
                            break;
                        case EDASHTYPE.M:
                            dash = Instantiate(_dash_M_FxPrefab_R);
                            break;
                        case EDASHTYPE.L:
                            dash = Instantiate(_dash_L_Fx_Prefab_R);
                            break;
                        case EDASHTYPE.M2:
                            dash = Instantiate(_dash_M2_FxPrefab_R);
                            break;
                    }
                }

                // Mirrored dashes sit 5 units left of the character, and normal ones 20 units
                // right, each plus the adjustments.
                dash.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.transform, false);
                dash.transform.localPosition = new Vector3(
                    this.gameObject.transform.localPosition.x - 5 + adj_x,
                    this.gameObject.transform.localPosition.y + adj_y, 0);
            }
            else
            {
                switch (type)
                {
                    case EDASHTYPE.S:
                        dash = Instantiate(_dash_S_FxPrefab);
                        break;
                    case EDASHTYPE.M:
                        dash = Instantiate(_dash_M_FxPrefab);
                        break;
                    case EDASHTYPE.L:
                        dash = Instantiate(_dash_L_Fx_Prefab);
                        break;
                    case EDASHTYPE.M2:
                        dash = Instantiate(_dash_M2_FxPrefab);
                        break;
                }

                dash.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.transform, false);
                dash.transform.localPosition = new Vector3(
                    this.gameObject.transform.localPosition.x + 20 + adj_x,
                    this.gameObject.transform.localPosition.y + adj_y, 0);
            }

            // For enemies the position is replaced, ignoring adj_x. Example: with a sizeDelta of
            // (300, 240) and ShadowWinth 4, x is shifted by -100 and y by -60 + 65 = +5, plus
            // adj_y.
            if (eCHARATYPE == ECHARATYPE.ENEMY)
            {
                dash.transform.localPosition = new Vector3(
                    this.gameObject.transform.localPosition.x - this.gameObject.GetComponent<RectTransform>().sizeDelta.x / 3,
                    this.gameObject.transform.localPosition.y - this.gameObject.GetComponent<RectTransform>().sizeDelta.y / charaData.enemyData.ShadowWinth + 65 + adj_y, 0);
            }
            // The particle system on the spawned effect is started explicitly once it has been
            // positioned.
            dash.GetComponent<ParticleSystem>().Play();
        }
        public void Event_CrackFX(ECHARATYPE eCHARATYPE = ECHARATYPE.ENEMY, ECRACKTYPE clacktype = ECRACKTYPE.NO)
        {
        }
    }


}
