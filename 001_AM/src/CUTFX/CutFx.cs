/*
 * Serializable FX entry that pairs an EFXID and a name with a GameObject. Clone is a shallow
 * MemberwiseClone, so the copy's FXOBJ refers to the same GameObject.
 */
using UnityEngine;

namespace CUTFX
{
    /// <summary>
    /// 
    /// こっちで調整してくれればいいです □
    /// ゲームシーンで使うCutSceneObj(混乱状態とか)のobjの情報
    /// 新カットシーンのFX(ver.5)管理
    /// </summary>
    [System.Serializable]
    public class CutFx
    {
        public EFXID ID;
        public string NAME;
        public GameObject FXOBJ;

        public CutFx Clone()
        {
            return (CutFx)this.MemberwiseClone();
        }
    }
}
