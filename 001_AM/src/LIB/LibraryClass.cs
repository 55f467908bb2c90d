/*
 * Plain data holders for the library screen: a progress count against a total, and a serializable
 * per-tab setup. That setup pairs a table type with its tab button, scroll view, content parent,
 * cell view and scrollbar.
 */
using CALBETEC.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LIB
{


    /// <summary>
    /// ライブラリの進捗度取得
    /// </summary>
    public class LibraryData
    {
        /// <summary> 解除済みのアイテム数 </summary>
        public int Count;
        /// <summary> 総数 </summary>
        public int Total;
    }

    [Serializable]
    public class LibraryTable
    {
        public ETABLE_TYPE eTABLE_TYPE;
        public GameObject TabButton;        // タブボタン
        public GameObject ScroollView;      // スクロールビューオブジェクト
        public GameObject Content;          // 生成位置
        public int ReturnCount = 10;      // ライブラリにセルリストを返す数
        public float ItemHeight = 60f;
        public CellView cellView;
        public Scrollbar scrollbar;
    }
}
