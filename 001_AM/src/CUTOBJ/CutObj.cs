/*
 * Serializable cut object entry that pairs an EOBJID and a name with a GameObject. Clone returns a
 * shallow MemberwiseClone whose OBJ is the same reference as the source's.
 */
using UnityEngine;

namespace CUTOBJ
{
    /// <summary>
    /// 
    /// こっちで調整してくれればいいです □
    /// ゲームシーンで使うCutSceneObj(混乱状態とか)のobjの情報
    /// CutSceneObjManager(ver.5)管理
    /// 
    /// </summary>
    [System.Serializable]
    public class CutObj
    {
        public EOBJID ID;
        public string NAME;
        public GameObject OBJ;

        public CutObj Clone()
        {
            return (CutObj)this.MemberwiseClone();
        }
    }
}
