using UnityEngine;

/// <summary>
/// UtilityManager　アイテム取得周りはここ
/// </summary>
namespace INFO
{
    /// <summary>
    /// 通知
    /// </summary>
    [System.Serializable]
    public class InfomationData
    {
        //通知種類
        public EINFO_TYPE eINFO;

        //アイテム種別
        public AMULET.EAMULETID aMULETID;
        public CHAR.ECHARAID eCHARAID;
        public QUEST.EQUESTID qUESTID;
        public MAGIC.EMAGICID eMAGICID;
        public GUILD.EGUILDID eGUILDID;

        //EINFO_IN_TYPE
        public EINFO_IN_TYPE eINFO_IN_TYPE;
    }
    
    /// <summary>
    /// Plain class, so both UnityEvent fields stay null until a caller assigns them; create them
    /// before adding listeners.
    /// </summary>
    public class InfomationManager_In
    {
        //終了時
        public UnityEngine.Events.UnityEvent EndEvent;　//通常終了　Init用（通知音などはここで）
        public UnityEngine.Events.UnityEvent EndEvent_UI;　//通常終了時　UI用（決定音などはここで）
        
        //EINFO_IN_TYPE
        public AMULET.EAMULETID eAMULETID;
    }
}
