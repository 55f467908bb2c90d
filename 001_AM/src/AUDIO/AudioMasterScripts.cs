/*
 * Audio master asset that wraps one Audio object. It also defines serializable pairs, edited in
 * the Inspector, that map BGM and SE ids to clips and map screens to a BGM id.
 */
using AUDIO;
using UnityEngine;

namespace AUDIO
{
    /// <summary>
    /// オーディオマスターのオーディオデータ本体
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu(fileName = "Audio", menuName = "Masters/Audio")]
    public class AudioMaster : ScriptableObject
    {
        public Audio AUDIO;
    }

    [System.Serializable]
    public class AudioBGMClips
    {
        public EBGM ID;
        public AudioClip CLIP;
    }

    [System.Serializable]
    public class AudioSEClips
    {
        public ESE ID;
        public AudioClip CLIP;
    }

    [System.Serializable]
    public class ScreenBGM
    {
        public COMDATA.ESCREEN SCREEN;
        public EBGM BGM;
    }
}
