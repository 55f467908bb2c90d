/*
 * Serializable magic select screen settings; FoldoutGroup puts all three fields under one
 * "PauseToggles" foldout in the Odin inspector.
 */
using DG.Tweening;
using Sirenix.OdinInspector;

namespace SYS
{
    [System.Serializable]
    public class ScreenSelectMagicVariable
    {
        [FoldoutGroup("PauseToggles")]
        public float EffectWait;
        [FoldoutGroup("PauseToggles")]
        public int MagicDelMin = 6;
        [FoldoutGroup("PauseToggles")]
        public Ease MoveIconEase;
    }

}
