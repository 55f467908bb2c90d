using System.Collections.Generic;
using UnityEngine;

namespace SYS
{
    /// Tipsのデータ
    [System.Serializable]
    public class TIPS
    {
        /// Tipのリスト
        public List<TipsData> tipsDatas = new List<TipsData>();
    }
}
