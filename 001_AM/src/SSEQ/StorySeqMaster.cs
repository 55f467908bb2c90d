/*
 * Unity asset, made from the Masters/StorySeqMaster menu, that stores its StorySeq entries as one
 * serialized list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SSEQ
{
    [CreateAssetMenu(fileName = "StorySeqMaster", menuName = "Masters/StorySeqMaster")]
    public class StorySeqMaster : ScriptableObject
    {
        //値を追加する際は受け口となるクラスを作ってください
        //変数名はjsonファイルのkeyに合わせてください。
        public List<StorySeq> STORYSEQS = new List<StorySeq>();
    }
}
