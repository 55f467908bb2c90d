/*
 * Defines a Unity asset, made from the Masters/ShopTable menu, holding shop table rows, plus a
 * serializable pair of a draw rate and a small integer.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SHOP
{
    [CreateAssetMenu(fileName = "ShopTable", menuName = "Masters/ShopTable")]
    public class ShopTableMaster : ScriptableObject
    {
        //値を追加する際は受け口となるクラスを作ってください
        //リストに強く依存があるので変数名はリストの中の要素にあるように変更しないでください。
        public List<ShopTable> SHOPTABLES = new List<ShopTable>();
    }

    [System.Serializable]
    // どの要素にどれくらいの確率で入るかなどのプロパティは統一的に扱う必要があるので別で管理を行った
    // 要素の数を増やしたいときはここに要素を追加してください。
    public class TableProb
    {
        [Header("抽選確率(-1,0-10f) (※-1の場合は確率は別テーブルの参照)")]
        [Range(-1, 10)]
        public float TBLEPROB = -1;

        [Header("意味なし)")]
        [Range(0, 6)]
        public int NUM = 1;
    }
}
