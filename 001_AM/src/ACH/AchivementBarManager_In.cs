using COMDATA;
using UnityEngine;

/// <summary>
/// 実績
/// </summary>
namespace ACH
{
    /// <summary>
    /// An eCHARAID of CH_None makes the bar match saved records by achievement ID alone.
    /// </summary>
    public class AchivementBarManager_In
    {

        /// <summary>
        /// 実績データ
        /// </summary>
        public Achieve achieve;
        /// <summary>
        /// 実績の記録データ
        /// </summary>
        public ArchiveRecordData RecordData;
        /// <summary>
        /// キャラID
        /// </summary>
        public CHAR.ECHARAID eCHARAID;
    }
}
