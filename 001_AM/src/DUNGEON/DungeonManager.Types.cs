/*
 * Declares the data shapes used to set up and generate a dungeon run, and the routine that closes
 * each dungeon turn. RoomType and RoomRewardType each give a min–max probability band, as ints for
 * room types and floats for rewards. TurnEnd runs after a move. It resets the screen and camera,
 * counts a step, then rebuilds or reloads the room view according to the floor's creation type.
 * Next it fires turn-end amulet effects and saves. Finally it either starts the lantern event or
 * restores navigation and input.
 */
using UnityEngine;

using TMPro;
using CALBETEC.UI;
using UnityEngine.UI;
using static UnityEngine.UI.Button;
using static BDUIManager;
using System;
using EV;
using Cysharp.Threading.Tasks;

namespace DUNGEON
{
    public class NgRoomType
    {
        public EV.EROOMTYPE eROOMTYPE;
        public int steps;
    }

    /// <summary>
    /// Start parameters for a dungeon run: floor, quest, difficulty, and flags for talk skipping,
    /// resuming, tutorial and debug screenshot capture.
    /// </summary>
    public class DungeonManager_In
    {
        public int startfloor;
        public QUEST.EQUESTID eQUESTID;
        public DIFF.EDEFFID eDEFFID;
        public bool talkSkipFlg;
        public bool Resume;
        public bool tutorialFlg;
        public bool DbgScreenShotMode;
        public ScreenShotData ScreenShotData;
    }
    /// <summary>
    /// Serializable so Unity can store these entries; room_prob_min and room_prob_max bound the
    /// probability band for one room type.
    /// </summary>
    [System.Serializable]
    public class RoomType
    {
        public EV.EROOMTYPE eROOMTYPE;
        public int room_prob_min;
        public int room_prob_max;
    }

    [System.Serializable]
    public class RoomRewardType
    {
        public QUEST.RewardData reward;
        public float room_prob_min;
        public float room_prob_max;
    }

    public partial class DungeonManager : SingletonMonoBehaviour<DungeonManager>
    {
        /// <summary>
        /// Each member's ordinal equals the sum of N=8, E=4, W=2 and S=1 for its open sides, so EWS
        /// is 4+2+1=7 and NEWS is 15, and a side mask can be cast straight to this enum.
        /// </summary>
        private enum EROOMCONNECTTYPE
        {
            NONE,
            S,
            W,
            WS,
            E,
            ES,
            EW,
            EWS,
            N,
            NS,
            NW,
            NWS,
            NE,
            NES,
            NEW,
            NEWS,
        }
        /// <summary>
        /// Passed to UpdateSaveData to say which point of the run is being saved; TurnEnd passes
        /// TURNEND.
        /// </summary>
        public enum ESAVETYPE
        {
            NONE,
            DUNGEONSTART,
            FLOORSTART,
            TURNEND,
            FLOORCLER,
            GAMEOVER,
            RESUME_DUNGEONSTART,
            RESUME_FLOORSTART,
            FLOOR_START_NEXT_FLOOR
        }

        /// <summary>
        /// Declared async void, so callers cannot await it, and the steps after the delay and the
        /// view rebuilds run later.
        /// </summary>
        private async void TurnEnd()
        {
            // Shortcuts are cleared first, then registered again for the dungeon screen by
            // DungeonShortCut.
            SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();

            DungeonShortCut();

            //Cutin消
            SingletonMonoBehaviour<CINEMA.CinematicUiManager>.Ins.SetChinematic(false);
            CameraInit();
            _screenBDUI.SetActive(true);
            SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIDungeonScreen(_quest.ID);

            if (_tmpRoomObject != null)
            {
                // Fades the action panel of the current room; this is skipped when no room object
                // is held.
                StartCoroutine(_tmpRoomObject.GetComponent<DungeonRoomManager>().ActionPanelAnimeFade(_dungeonVariable.WaitFadeAnimation));
            }
            // 歩行距離
            _currentPlayerSteps++;

            // Fixed 500 ms pause before the room view is rebuilt or reloaded.
            await System.Threading.Tasks.Task.Delay(500);

            // Only the LoadingMapFree and LoadingMapFreeNeeded cases set this to true; it is later
            // passed to SetRoomNavigation.
            bool isFreeCreate = false;
            switch (GetEDungeonCreateType())
            {
                case QUEST.EDungeonCreateType.CreateNeeded:
                    {
                        // このフロアの進行度が足りていない場合は新たにRoomを作る
                        // このフロアの情報を渡して　再生成
                        var b = new UniTaskCompletionSource();
                        // Missing rooms and their next events are generated before the view is
                        // built. The view build completes the completion source, and awaiting it
                        // holds the connect and disable steps until that build finishes.
                        CreateDungeonfloorNeeded();
                        CreateRoomEventNext();
                        CreateViewRoomData(_saveData.currentDungeon.CurrentPos, b);
                        await b.Task.ToCoroutine();

                        ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
                        DisableRoomEvent(_saveData.currentDungeon.CurrentPos);
                    }
                    break;
                case QUEST.EDungeonCreateType.CreateRandamall:
                    {
                        // フロアクリアしているため全て生成する
                        var b = new UniTaskCompletionSource();
                        // The floor is already cleared, so only the view is rebuilt; no connection
                        // or event-disabling step follows.
                        CreateViewRoomData(_saveData.currentDungeon.CurrentPos, b);
                        await b.Task.ToCoroutine();
                    }
                    break;
                case QUEST.EDungeonCreateType.LoadingMapFree:
                    {
                        // このフロアの進行度が足りているため保存された物から再生成
                        ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
                        DisableRoomEventTeamFree();

                        isFreeCreate = true;
                    }
                    break;

                case QUEST.EDungeonCreateType.LoadingMap:
                    {
                        // このフロアの進行度が足りているため保存された物から再生成
                        ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
                        DisableRoomEventTeam();
                    }
                    break;

                case QUEST.EDungeonCreateType.LoadingMapSolo:
                    {
                        ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
                        DisableRoomEventSolo();
                    }
                    break;


                case QUEST.EDungeonCreateType.LoadingMapTeamNeeded:
                    {
                        // このフロアの進行度が足りているため保存された物から再生成
                        // このフロアの情報を渡して　再生成
                        var b = new UniTaskCompletionSource();
                        // Uses the view builder variant that does not destroy existing rooms, then
                        // wires connections as the other loading cases do.
                        CreateViewRoomData_RoomNoDestory(_saveData.currentDungeon.CurrentPos, b);
                        await b.Task.ToCoroutine();
                        ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
                        DisableRoomEventSolo();
                    }
                    break;

                case QUEST.EDungeonCreateType.LoadingMapFreeNeeded:
                    {
                        // このフロアの進行度が足りているため保存された物から再生成
                        // このフロアの情報を渡して　再生成
                        var b = new UniTaskCompletionSource();
                        CreateViewRoomData_RoomNoDestory(_saveData.currentDungeon.CurrentPos, b);
                        await b.Task.ToCoroutine();
                        ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
                        DisableRoomEventTeamFree();
                        isFreeCreate = true;
                    }
                    break;
                default:
                    break;
            }

            // Turn-end amulet effects run after the map is settled and before UpdateSaveData.
            SingletonMonoBehaviour<AMULET.AmuletEffectManager>.Ins.AmuletEffect(AMULET.EEFFECT_TIMING.DUNGEON_TRUNEND);

            // The save data is updated and the resume type set to DUNGEON before AutoSave is
            // called.
            UpdateSaveData(DungeonManager.ESAVETYPE.TURNEND);
            _saveData.eRESUME_TYPE = ERESUME_TYPE.DUNGEON;

                SingletonMonoBehaviour<GameManager>.Ins.AutoSave();

            // When the lantern count is zero or below, control passes to LantanEvent instead of
            // restoring navigation and input.
            if (_saveData.currentDungeon.CurrentLantan <= 0)
            {
                LantanEvent();
            }
            else
            {
                // Navigation is built from the current room's data, using the isFreeCreate value
                // chosen in the switch above.
                var _roomdata = _tmpRoomObject.GetComponent<DungeonRoomManager>().RoomData;

                SetRoomNavigation(_roomdata,isFreeCreate);


                    SingletonMonoBehaviour<UtilityManager>.Ins.DungeonScreenControl(true, EUIOBJ.NONE);

                DungeonScreenControl(true);
                EnableEventListerner(true);

                _bDUICameraControl = _screenBDUI.GetComponent<BDUIManager>().GetUIObject(EUIOBJ.CAMERA);
                // Each turn, the pan button's listeners are replaced with a single one that calls
                // StartPanCameraControl.
                GetButton(_bDUICameraControl.GetComponent<CAM.BDUICameraControlManager>().GetPanButtonObject()).RemoveAllAndAddListener(() => { StartPanCameraControl(); });
                // This is cleared last, after input is re-enabled; on the lantern branch it keeps
                // its previous value.
                _semFlg = false;
            }
        }

        }
}
