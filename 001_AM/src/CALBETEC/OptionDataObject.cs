/*
 * Editor-created asset holding default option values plus the resolution and language lists, the
 * two lists exposed read-only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALBETEC
{
    [CreateAssetMenu(fileName = "OptionData", menuName = "Master/Option")]
    public class OptionDataObject : ScriptableObject
    {
        /// <summary>
        /// Public fields of this object are copied one by one into the live option data when
        /// defaults are restored.
        /// </summary>
        public OptionData optionSaveData;
        [SerializeField] 
        private List<Vector2Int> _targetResolutions;
        [SerializeField]
        private List<COMDATA.ELANG> _ELANGs;
        public IReadOnlyList<Vector2Int> targetResolutions => _targetResolutions;
        public IReadOnlyList<COMDATA.ELANG> eLANGs => _ELANGs;
    }
}
