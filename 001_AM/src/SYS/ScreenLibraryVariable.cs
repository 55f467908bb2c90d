/*
 * Serializable holder for one value: the sorting order used for icons.
 */
using UnityEngine;

namespace SYS
{
    /// 冒険で使う値
    [System.Serializable]
    public class ScreenLibraryVariable
    {
        public int IconSortingOder = 100; // アイコンのソートオーダー
    }
}
