/*
 * Handles part of the dungeon screen: closing the tutorial, loading the tutorial ability set,
 * showing a room-type description board, and a few small checks. Tutorial closing turns the item,
 * menu and character-status panels back on, restores input and shortcuts, and returns focus to the
 * object saved in _tutrialUI_prevSelectedObj. The checks compare a room's Id with the saved
 * dungeon's CurrentPos, or a select parameter's floor type with the temporary quest's floor type.
 */
namespace DUNGEON
{
    using UnityEngine;
    using System.Collections.Generic;
    using QUEST;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using COMDATA;
    using CHAR;
    using TMPro;
    using UnityEngine.EventSystems;
    using Cysharp.Threading.Tasks;
    using System;
    using DG.Tweening;
    using CUT;

    public partial class DungeonManager : SingletonMonoBehaviour<DungeonManager>
    {

        #region チュートリアル
        
        /// <summary>
        /// Plays the book-close sound, moves the pointer away and re-enables the dungeon panels
        /// before restoring focus, so focus is set last.
        /// </summary>
        private void CloseTutorialSub()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_CLOSE, false, 0);
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
            _bDUiItem.SetActive(true);
            _bDUIMenu.SetActive(true);
            _bDUiCharaStatus.SetActive(true);
            DungeonScreenControl(true);
            DungeonShortCut();
            EventSystem.current.SetSelectedGameObject(_tutrialUI_prevSelectedObj);
        }
        /// <summary>
        /// Clears the current lacryma's matrices first, so repeated calls don't stack entries. It
        /// then adds a new AbilityMatrix for each tutorial entry, copying only MATRIX_ID and ID. An
        /// empty tutorial list leaves no matrices.
        /// </summary>
        private void SetTutorialAbility()
        {
            var maddata = _saveData.GetMainCharaData().PlayerData.currentLacryma;

            maddata.AbilityMatrices.Clear();

            foreach (var t in SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.tutorialVariable.abilityMatrices)
            {
                var m = new ABILITY.AbilityMatrix();
                m.MATRIX_ID = t.MATRIX_ID;
                m.ID = t.ID;
                maddata.AbilityMatrices.Add(m);
            }
        }

        /// <summary>
        /// Title and effect text both use the key "RM_" plus the enum name, so EROOMTYPE.NONE reads
        /// "RM_NONE" through the name and description lookups. Desc and Episode stay empty, and the
        /// board is placed on this object's parent at BOARD_RIGHT.
        /// </summary>
        private void SetBoard(EV.EROOMTYPE eROOMTYPE)
        {
            Debug.Log(" => Call SetBoard eROOMTYPE:" + eROOMTYPE);
            DBOARD.DescriptionBoardViewData descdata = new DBOARD.DescriptionBoardViewData();
            descdata.Type = EBOARD.OTHER;

            //タイトル
            descdata.Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, "RM_" + eROOMTYPE);
            //テキスト
            descdata.Desc = "";
            //効果
            descdata.Effect = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_D(ESTRINGTABLE.INPUT, "RM_" + eROOMTYPE);
            descdata.EffectColor = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorTextDefult;
            descdata.Episode = "";
            //描画
            SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(descdata, this.gameObject.transform.parent.gameObject, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.Utility.BOARD_RIGHT);
        }
        #endregion

        /// <summary>
        /// ダンジョン内のルーム情報
        /// </summary>
        private List<RoomData> _DungeonRoomDatas = new List<RoomData>();


        /// <summary>
        /// 現在表示中のルームのリスト
        /// </summary>
        private List<RoomData> _ViewroomDatas = new List<RoomData>();

        /// <summary>
        /// 原点を戻す際のスピード（Lerpの時間）
        /// </summary>
        [SerializeField]
        private float _moveRoomSpeed = 0.2f;

        private Vector2 _prevRoomPos = Vector2.zero;

        private List<RoomType> _questRoomEvent = new List<RoomType>();

        private List<NgRoomType> _ngRoomEvent = new List<NgRoomType>();

        /// <summary>
        /// Starts at NONE with 0 steps.
        /// </summary>
        private NgRoomType _prohibitConsecutive = new NgRoomType { eROOMTYPE = EV.EROOMTYPE.NONE, steps = 0 };


        private int _roomMax = 25;

        #region "エネミー部分"
                
        /// <summary>
        /// Index
        /// </summary>
        public int _mapIndex = -1;

        /// <summary>
        /// Event_End runs as a coroutine on this component.
        /// </summary>
        private void FadeIn()
        {
            base.StartCoroutine(Event_End());
        }

        /// <summary>
        /// True only for the room whose Id equals the saved current position.
        /// </summary>
        private bool isFadeEvent(RoomData rd)
        {
            return rd.Id == _saveData.currentDungeon.CurrentPos;
        }

        /// <summary>
        /// Performs the same check as isFadeEvent.
        /// </summary>
        private bool isFlameEvent2(RoomData rd)
        {
            return rd.Id == _saveData.currentDungeon.CurrentPos;
        }

        /// <summary>
        /// True when the parameter's current floor type equals the temporary quest's FLOOR_TYPE.
        /// </summary>
        private bool LacryPRankDJ_Check(DungeonSelectPrm ds)
        {
            return ds.CURRENT_FLOOR_TYPE == _saveData.tmpQuestData.FLOOR_TYPE;
        }
        /// <summary>
        /// Performs the same comparison as LacryPRankDJ_Check.
        /// </summary>
        private bool LacryPRankChamp_Check(DungeonSelectPrm ds)
        {
            return ds.CURRENT_FLOOR_TYPE == _saveData.tmpQuestData.FLOOR_TYPE;
        }


        /// <summary>
        /// Only forwards to StartPanCameraControl.
        /// </summary>
        private void VCallButtonClick()
        {
            StartPanCameraControl();
        }


        #endregion

    }
}
