/*
 * Serializable dungeon screen settings: wait times, camera pan values, key amulets, the unlock cut
 * for dungeon select with its allowed quest types, terrain-enabled room types and navigation
 * sorting orders. IsTerrainEnable is the one method and only reads TERRAIN_ENABLE_ROOM_TYPEs.
 */
using System.Collections.Generic;
using UnityEngine;
using EV;
using CUT;
using QUEST;

namespace SYS
{
    [System.Serializable]
    public class ScreenDungeonVariable
    {
        public float WaitLacrimaPanelEvent;

        public float WaitStopAnimation;

        public float WaitFadeAnimation;

        [Header("ResumeでMAPを再生生成する際の床が落ちるまでの時間")]
        public float ResumeWaitDropMapWait;

        [Header("LoadMap方式の床が落ちるまでの時間")]
        public float WaitDropMapWait_LoadingMapSolo = 0.1f;

        [Header("カメラ　PANに使用すパラメータ")]
        public float DungeonCameraSizePanOffset = 50.0f;

        /// <summary>
        /// Per the header, the size inside this camera setting is ignored because it is computed
        /// elsewhere; only its other fields matter.
        /// </summary>
        [Header("カメラ　PANに使用すパラメータ　SIZEはGetDungeonSize()で計算しているのでDon't' care")]
        public CUT.CameraControl cameraControl;

        [Header("カメラ　PAN中のリセット時の戻りの速度に使用すパラメータ")]
        public float ResetWait = 0.1f;

        [Header("裏ボスカット再生用アミュレットID")]
        public List<AMULET.EAMULETID> KeyAmuletIDs;

        [Header("ダンジョン選択機能の解放CUTID")]
        public ECUTID DungeonSelectReleasID;

        [Header("ダンジョン選択機能の有効なクエストタイプを設定する")]
        public List<EQUESTTYPE> DUNGEON_SELECT_ENABLE_QUEST_TYPE;

        [Header("地形効果を適応するパネル")]
        public List<EROOMTYPE> TERRAIN_ENABLE_ROOM_TYPEs;

        /// <summary>
        /// FindIndex returns -1 when nothing matches, so the result is true only if the type is
        /// listed. For the list [A, B] and the input B the index is 1, so the result is true. An
        /// empty list gives false for every type, and duplicates don't change the answer.
        /// </summary>
        public bool IsTerrainEnable(EROOMTYPE eROOMTYPE)
        {
            return (TERRAIN_ENABLE_ROOM_TYPEs.FindIndex((te) => te == eROOMTYPE) != -1);
        }

        [Header("ナビゲーションモードのブラックパネルのSortingoder")]
        public int NaviGatePanelOder = 55;
        [Header("ナビゲーションモードのブラックパネルのデフォルトSortingoder")]
        public int DefNaviGatePanelOder = 52;
    }
}
