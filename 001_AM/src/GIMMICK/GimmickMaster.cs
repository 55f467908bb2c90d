/*
 * Asset that holds the gimmick definitions. Each Gimmick links an ID to the magic forced on
 * failure or on success, the debuff applied on success, and the text keys for start, failure and
 * success; BattleGimmickManager looks entries up by ID.
 */
using System;
using System.Collections.Generic;
using BU;
using COMDATA;
using MAGIC;
using UnityEngine;

namespace GIMMICK
{
    [CreateAssetMenu(fileName = "Gimmic", menuName = "Masters/Gimmick", order = 0)]
    public class GimmickMaster : ScriptableObject
    {
        public List<Gimmick> GIMICKS = new List<Gimmick>();

        /// <summary>
        /// Sets the success debuff of every entry to BD_DAMAGE_S, replacing whatever each entry
        /// held.
        /// </summary>
        public void SetDebuff()
        {
            GIMICKS.ForEach(delegate (Gimmick gm) { gm.OK_bUFFDEBUFFID = EBUFFDEBUFFID.BD_DAMAGE_S; });
        }
    }

    [Serializable]
    public class Gimmick
    {
        public EGIMICKID ID;
        public string NAME;
        [Header("解除失敗")]
        public EMAGICID NG_ACTION;
        [Header("解除成功")]
        public EMAGICID OK_ACTION;
        [Header("解除成功時のデバフ")]
        public EBUFFDEBUFFID OK_bUFFDEBUFFID;
        [Header("ギミックメッセージ")]
        public ESYSTEM_TEXT_LOCALIZATION_KEY GimmikTalkID_START;
        [Header("ギミック解除失敗（SP発動）")]
        public ESYSTEM_TEXT_LOCALIZATION_KEY GimmikTalkID_NG;
        [Header("ギミック解除成功")]
        public ESYSTEM_TEXT_LOCALIZATION_KEY GimmikTalkID_OK;
    }
}
