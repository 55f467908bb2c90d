/*
 * Unity asset, made from the Masters/StatusTable menu, that stores its StatusTable entries as one
 * serialized list in the project.
 */
using System.Collections.Generic;
using UnityEngine;

namespace STATUSTABLE
{
    [CreateAssetMenu(fileName = "StatusTable", menuName = "Masters/StatusTable")]
    public class StatusTableMaster : ScriptableObject
    {
        //値を追加する際は受け口となるクラスを作ってください
        //変数名はjsonファイルのkeyに合わせてください。
        public List<StatusTable> STATUSTABLES = new List<StatusTable>();
    }
}
