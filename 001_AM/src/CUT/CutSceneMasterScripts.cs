/*
 * Editor tooling for the cut scene master. A ScriptableObject holds a working CutScene
 * (TmpDataCS), a target CutSceneMaster, and insert and delete ids. Its methods rewrite the working
 * scene's behaviors in place and then splice it into the master list or remove entries from it.
 * SetMageID and ReplaceLastBossID retarget behaviors to a chosen character or enemy variant.
 * OnValidate fills talk and story TAGs from the string table. InsertCUT places TmpDataCS after an
 * existing id, and DeleteCUT removes the first match. The remaining classes are serializable
 * settings for camera moves, cut-in text, sub-cut timing and scene conditions.
 */
using CHAR;
using COMDATA;
using CUT;
using CUTFX;
using CUTOBJ;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using ENEMY;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CUT
{
    [System.Serializable]
    public class CameraControl
    {
        /// <summary>
        /// The headers say which fields this mode reads: POS and SIZE matter only for PAN_ZOOM,
        /// while DURATION and EASE matter for both RESET and PAN_ZOOM.
        /// </summary>
        public ECAMERA_CONTROL ECAMERA_CONTROL;
        [Header("PAN_ZOOMに有効))")]
        public Vector3 POS;
        [Header("PAN_ZOOMに有効 小さいほど拡大))")]
        public float SIZE;
        [Header("RESET/PAN_ZOOMに有効))")]
        public float DURATION;
        [Header("RESET/PAN_ZOOMに有効))")]
        public Ease EASE = Ease.Linear;
    }

    /// <summary>
    /// こういうタイミングでサブキャラのカットイン入れてほしいみたいな感じ
    /// </summary>
    [System.Serializable]
    public class EventTiming
    {
        public float TIMINGGAGE;  //％で入力してありますので、１００分率してね
        public List<SubCutProb> SUBCUTPROBs;
    }

    [System.Serializable]
    public class CutInText
    {
        public ECUTINTEXT eCUTINTEXT;
        [Header("PAN_ZOOMに有効))")]
        public ESYSTEM_TEXT_LOCALIZATION_KEY CUTINTEXT;
        public CUTFX.EFXID FX;
        public List<AUDIO.ESE> SEs;

        public Sprite BG;

        public Color COLOR;

        /// <summary>
        /// The BG_* and TEXT_* fields give the background and the text separate durations and
        /// separate start and end eases.
        /// </summary>
        public float BG_DURATION = 0.5f;
        public float TEXT_DURATION = 0.5f;

        public Ease TEXT_START_EASE = Ease.OutCubic;
        public Ease TEXT_END_EASE = Ease.OutQuint;

        public Ease BG_START_EASE = Ease.InQuad;
        public Ease BG_END_EASE = Ease.OutQuint;
        public float MOVE_DURATION = 0.01f;  //殆ど動いているように見えない一瞬
        public float STOP_DURATION = 1.5f;  //止まる時間
        public float DESTROY_DURATION = 1.0f;  //フェードアウトしてから操作権が戻るまでの時間
        public bool LOGO;
        public Color FONT_COLOR;
        public bool STAY_TEXT;  //バトル演出くらいで使うもの。ずっと表示する。
        public float BGHeight = 128f;
    }

    [System.Serializable]
    public class CutScenesCondition
    {
        public ECUTSECENESCONDITION eQUESTCONDITION;
        public int value;
        public List<QUEST.EQUESTID> eQUESTIDs;  // QuestIsComplete, IsCurrentQuestで使う
    }

    /// <summary>
    /// カットシーンを登録するマスタファイルの実態。(Unity上での情報)
    /// </summary>
    [CreateAssetMenu(fileName = "CutSceneWork", menuName = "Masters/CutSceneWork")]
    public class CutSceneMasterWork : ScriptableObject
    {
        /// <summary>
        /// Maps TmpDataCS.ID to a display name, a character id and an ability id, then rewrites the
        /// scene's behaviors in place. An ID missing from the switch leaves name empty, charaID as
        /// CH_None and abilityID as AB_NONE, and the loop below still runs. For example, an
        /// unlisted ID sets every NAMEBOARD and TALK behavior to CH_None.
        /// </summary>
        public void SetMageID()
        {
            string name = "";
            CHAR.ECHARAID charaID = CHAR.ECHARAID.CH_None;
            ABILITY.EABILITID abilityID = ABILITY.EABILITID.AB_NONE;
            switch (TmpDataCS.ID)
            {
                case ECUTID.EVENT_INCOMING_Elfman_01:
                    name = "エルフマン";
                    charaID = CHAR.ECHARAID.CH_Elfman;
                    abilityID = ABILITY.EABILITID.AB_MAGE_Elfman;
                    break;
                case ECUTID.EVENT_INCOMING_Lissana_01:
                    name = "リサーナ";
                    charaID = CHAR.ECHARAID.CH_Lisanna;
                    abilityID = ABILITY.EABILITID.AB_MAGE_Risana;
                    break;
                case ECUTID.EVENT_INCOMING_Haru_01:
                    name = "ハル";
                    charaID = CHAR.ECHARAID.CH_Haru;
                    abilityID = ABILITY.EABILITID.AB_MAGE_Haru;
                    break;
                case ECUTID.EVENT_INCOMING_Jura_01:
                    name = "ジュラ";
                    charaID = CHAR.ECHARAID.CH_Jura;
                    abilityID = ABILITY.EABILITID.AB_MAGE_Jura;
                    break;
                case ECUTID.EVENT_INCOMING_Lyon_01:
                    name = "リオン";
                    charaID = CHAR.ECHARAID.CH_Lyon;
                    abilityID = ABILITY.EABILITID.AB_MAGE_Lyon;
                    break;
                case ECUTID.EVENT_INCOMING_Eve_01:
                    name = "イヴ";
                    charaID = CHAR.ECHARAID.CH_Eve;
                    abilityID = ABILITY.EABILITID.AB_MAGE_Eve;
                    break;
                case ECUTID.EVENT_INCOMING_Risely_01:
                    name = "リズリー";
                    charaID = CHAR.ECHARAID.CH_Risley;
                    abilityID = ABILITY.EABILITID.AB_MAGE_Risely;
                    break;
                case ECUTID.EVENT_INCOMING_Merdy_01:
                    name = "メルディ";
                    charaID = CHAR.ECHARAID.CH_Meredy;
                    abilityID = ABILITY.EABILITID.AB_MAGE_Merdy;
                    break;
                case ECUTID.EVENT_INCOMING_Milliana_01:
                    name = "ミリアーナ";
                    charaID = CHAR.ECHARAID.CH_Millianna;
                    abilityID = ABILITY.EABILITID.AB_MAGE_Miliana;
                    break;
                case ECUTID.EVENT_INCOMING_Cobra_01:
                    name = "コブラ";
                    charaID = CHAR.ECHARAID.CH_Cobra;
                    abilityID = ABILITY.EABILITID.AB_MAGE_Cobra;
                    break;
            }
            Debug.Log(name + "のカットシーン作成");

            TmpDataCS.NAME = name;  //マスター生成時のファイル名は最後に上書きすること

            TmpDataCS.BEHAVIORs.ForEach(b =>
            {
                switch (b.TYPE)
                {
                    // Only player spawns tagged SUBMAGE are retargeted, so any other player
                    // spawned in the same scene keeps its id.
                    case EBHAVIORTYPE.INSTANTIATE_PLAYER:
                        if (b.TAG == "SUBMAGE")
                        {
                            Debug.Log("TAG:" + b.TAG + "の" + b.TYPE.ToString() + "を" + charaID.ToString() + "に置き換えました");
                            b.INSTANTIATE_ID.CHARAID = charaID;
                        }
                        break;
                    // Unlike player spawns, NAMEBOARD and TALK are replaced regardless of TAG, so
                    // every nameboard and every talk line in the scene becomes the new character.
                    case EBHAVIORTYPE.NAMEBOARD:
                        Debug.Log("TAG:" + b.TAG + "の" + b.TYPE.ToString() + "を" + charaID.ToString() + "に置き換えました");
                        b.NAMEBOARD_ID_DATA.CHARAID = charaID;
                        break;
                    case EBHAVIORTYPE.TALK:
                        Debug.Log(b.TYPE.ToString() + "を" + charaID.ToString() + "に置き換えました");
                        b.TALK_ID.CHARAID = charaID;
                        break;
                    case EBHAVIORTYPE.GETITEM:
                        // Only the first reward entry is checked, and only a SKILL reward gets the
                        // new ability id. An empty REWARD_DATA throws on the index.
                        if (b.REWARD.REWARD_DATA[0].eREWARDTYPE == QUEST.EREWARDTYPE.SKILL)
                        {
                            Debug.Log(b.TYPE.ToString() + "を" + abilityID.ToString() + "に置き換えました");
                            b.REWARD.REWARD_DATA[0].eABILITID =  abilityID;
                        }
                        break;
                }
            });
        }

        /// <summary>
        /// Swaps EN_TRUELASTBOSS for EN_TRUELASTBOSS_S in the behaviors of TmpDataCS, checking the
        /// id block that each behavior type uses. Every case except BATTLE also requires OBJIDTYPE
        /// ENEMY. A second run changes nothing the first already replaced, so calling it twice is
        /// harmless.
        /// </summary>
        public void ReplaceLastBossID()
        {
            TmpDataCS.BEHAVIORs.ForEach(b =>
            {
                switch (b.TYPE)
                {
                    // Enemy spawns use the same INSTANTIATE_ID block as player spawns, so the
                    // OBJIDTYPE check is what selects enemy entries.
                    case EBHAVIORTYPE.INSTANTIATE_ENEMY:
                        if (b.INSTANTIATE_ID.OBJIDTYPE == EOBJIDTYPE.ENEMY &&
                            b.INSTANTIATE_ID.ENEMYID == EENEMYID.EN_TRUELASTBOSS)
                        {
                            Debug.Log(b.TYPE.ToString() + "を" + EENEMYID.EN_TRUELASTBOSS_S.ToString() + "に置き換えました");
                            b.INSTANTIATE_ID.ENEMYID = EENEMYID.EN_TRUELASTBOSS_S;
                        }
                        break;
                    case EBHAVIORTYPE.MOVE:
                        if (b.MOVE_ID.OBJIDTYPE == EOBJIDTYPE.ENEMY && b.MOVE_ID.ENEMYID == EENEMYID.EN_TRUELASTBOSS)
                        {
                            Debug.Log(b.TYPE.ToString() + "を" + EENEMYID.EN_TRUELASTBOSS_S.ToString() + "に置き換えました");
                            b.MOVE_ID.ENEMYID = EENEMYID.EN_TRUELASTBOSS_S;
                        }
                        break;
                    case EBHAVIORTYPE.TALK:
                        if (b.TALK_ID.OBJIDTYPE == EOBJIDTYPE.ENEMY && b.TALK_ID.ENEMYID == EENEMYID.EN_TRUELASTBOSS)
                        {
                            Debug.Log(b.TYPE.ToString() + "を" + EENEMYID.EN_TRUELASTBOSS_S.ToString() + "に置き換えました");
                            b.TALK_ID.ENEMYID = EENEMYID.EN_TRUELASTBOSS_S;
                            
                            // Two talk lines are remapped as well, but only when the boss is the
                            // speaker. For example, CUTTALK_CHAPTER_4_2_018 becomes _032, while
                            // the same line with any other speaker is untouched. After the first
                            // swap the second check cannot match, because _032 is not _021.
                            if(b.eCUTTALK == ECUTTALK.CUTTALK_CHAPTER_4_2_018)
                            {
                                Debug.Log(ECUTTALK.CUTTALK_CHAPTER_4_2_032.ToString() + "に置き換えました");
                                b.eCUTTALK = ECUTTALK.CUTTALK_CHAPTER_4_2_032;
                            }

                            if(b.eCUTTALK == ECUTTALK.CUTTALK_CHAPTER_4_2_021)
                            {
                                Debug.Log(ECUTTALK.CUTTALK_CHAPTER_4_2_033.ToString() + "に置き換えました");
                                b.eCUTTALK = ECUTTALK.CUTTALK_CHAPTER_4_2_033;
                            }
                        }
                        break;
                    case EBHAVIORTYPE.CHARASHAKE:
                        if (b.CHARA_SHAKE_ID.OBJIDTYPE == EOBJIDTYPE.ENEMY && b.CHARA_SHAKE_ID.ENEMYID == EENEMYID.EN_TRUELASTBOSS)
                        {
                            Debug.Log(b.TYPE.ToString() + "を" + EENEMYID.EN_TRUELASTBOSS_S.ToString() + "に置き換えました");
                            b.CHARA_SHAKE_ID.ENEMYID = EENEMYID.EN_TRUELASTBOSS_S;
                        }
                        break;
                    case EBHAVIORTYPE.CHARAFADE:
                        if (b.CHARAFADE_ID.OBJIDTYPE == EOBJIDTYPE.ENEMY &&
                            b.CHARAFADE_ID.ENEMYID == EENEMYID.EN_TRUELASTBOSS)
                        {
                            Debug.Log(b.TYPE.ToString() + "を" + EENEMYID.EN_TRUELASTBOSS_S.ToString() + "に置き換えました");
                            b.CHARAFADE_ID.ENEMYID = EENEMYID.EN_TRUELASTBOSS_S;
                        }
                        break;
                    case EBHAVIORTYPE.NAMEBOARD:
                        if (b.NAMEBOARD_ID_DATA.OBJIDTYPE == EOBJIDTYPE.ENEMY &&
                            b.NAMEBOARD_ID_DATA.ENEMYID == EENEMYID.EN_TRUELASTBOSS)
                        {
                            Debug.Log(b.TYPE.ToString() + "を" + EENEMYID.EN_TRUELASTBOSS_S.ToString() + "に置き換えました");
                            b.NAMEBOARD_ID_DATA.ENEMYID = EENEMYID.EN_TRUELASTBOSS_S;
                        }
                        break;
                    case EBHAVIORTYPE.BATTLE:
                        // Only the first enemy of the first group is checked, so other slots keep
                        // EN_TRUELASTBOSS, and an empty group or enemy list throws on the index.
                        if (b.ENMEYGROUP.eNEMYGROUPs[0].eNEMYDATAs[0].eNEMYID == EENEMYID.EN_TRUELASTBOSS)
                        {
                            Debug.Log(b.TYPE.ToString() + "を" + EENEMYID.EN_TRUELASTBOSS_S.ToString() + "に置き換えました");
                            b.ENMEYGROUP.eNEMYGROUPs[0].eNEMYDATAs[0].eNEMYID = EENEMYID.EN_TRUELASTBOSS_S;
                        }
                        break;
                }
            });
        }

        /// <summary>
        /// Attribute that carries an asset path and a height as read-only properties, set once in
        /// the constructor.
        /// </summary>
        public class ImageHeaderAttribute : Attribute
        {
            public string AssetPath { get; }
            public int Height { get; }

            public ImageHeaderAttribute(string assetPath, int height)
            {
                AssetPath = assetPath;
                Height = height;
            }
        }

        /// <summary>
        /// Target master whose CSs list InsertCUT and DeleteCUT edit. Both methods log a warning
        /// and return when it is null.
        /// </summary>
        [SerializeField]
        public CutSceneMaster TmpCutSceneMasterWork;

        /// <summary>
        /// Working scene that SetMageID, ReplaceLastBossID and OnValidate rewrite in place, and
        /// that InsertCUT adds to the master.
        /// </summary>
        public CutScene TmpDataCS;
        public ECUTID InsertID;
        public ECUTID DeleteID;

        /// <summary>
        /// //ツール用
        /// </summary>
        public void InsertCUT()
        {
            if (TmpCutSceneMasterWork == null)
            {
                DebugLog.LogWarning("カットシーンのマスタファイルを設定してください");
                return;
            }

            // InsertID must already be in CSs. The scene goes directly after its first match: a
            // match at index 3 inserts at 4 and shifts the later entries down. If InsertID is
            // absent, nothing is inserted and no warning is logged.
            if (TmpCutSceneMasterWork.CSs.FindIndex(cs => cs.ID == InsertID) != -1)
            {
                TmpCutSceneMasterWork.CSs.Insert(
                    TmpCutSceneMasterWork.CSs.FindIndex(cs => cs.ID == InsertID) + 1,
                    TmpDataCS);
            }
        }

        /// <summary>
        /// InsertCUTの前にやっておいてほしいやつ
        /// </summary>
        public void OnValidate()
        {
            // Unity calls OnValidate when the asset loads or an Inspector value changes, so these
            // TAGs are refreshed on every edit, not only before InsertCUT. Each case builds a
            // string-table key from the behavior's talk id and, if text is found, stores it in
            // TAG.
            TmpDataCS.BEHAVIORs.ForEach(b =>
            {
                switch (b.TYPE)
                {
                    case EBHAVIORTYPE.TALK:
                        string charaid = "";
                        // A TALK with no speaker builds its key with the fixed CH_Natsu suffix.
                        // For example, talk id X with CH_None looks up "X_CH_Natsu".
                        if (b.TALK_ID.CHARAID == ECHARAID.CH_None)
                        {
                            charaid = "CH_Natsu";
                        }
                        else
                        {
                            charaid = b.TALK_ID.CHARAID.ToString();
                        }

                        string tmp = UtilityManager.Ins.GetString_Editor(ESTRINGTABLE.INPUT,
                            b.eCUTTALK.ToString() + "_" + charaid);
                        // An empty lookup result leaves TALKSCRIPT and TAG as they were. A found
                        // text clears TALKSCRIPT and moves the text into TAG.
                        if (tmp != "")
                        {
                            b.TALKSCRIPT = "";
                            b.TAG = tmp;
                        }
                        break;
                    case EBHAVIORTYPE.TUTORIAL_TALK:
                        string tmp2 = UtilityManager.Ins.GetString_Editor(ESTRINGTABLE.INPUT,
                            b.TUTORIAL_TALK.eCUTTALK.ToString() + "_" + b.TUTORIAL_TALK.CHARAID.ToString());
                        if (tmp2 != "")
                        {
                            b.TAG = tmp2;
                        }
                        break;
                    case EBHAVIORTYPE.STORY:
                        // STORY calls GetString rather than GetString_Editor, and its key is the
                        // talk id alone, with no character suffix.
                        string tmp3 = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, b.STORY.eCUTTALK.ToString());
                        if (tmp3 != "")
                        {
                            b.TAG = tmp3;
                        }
                        break;
                }
            });
        }

        /// <summary>
        /// ビヘイビアデータ削除
        /// </summary>
        public void DeleteCUT()
        {
            if (TmpCutSceneMasterWork == null)
            {
                DebugLog.LogWarning("カットシーンのマスタファイルを設定してください");
                return;
            }

            // Removes only the first scene whose ID equals DeleteID, so duplicates need repeated
            // calls. An absent id is ignored without a warning.
            if (TmpCutSceneMasterWork.CSs.FindIndex(cs => cs.ID == DeleteID) != -1)
            {
                TmpCutSceneMasterWork.CSs.RemoveAt(
                    TmpCutSceneMasterWork.CSs.FindIndex(cs => cs.ID == DeleteID));
            }
        }
    }
}
