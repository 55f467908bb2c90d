/*
 * Holds a count/total pair, and an end event that is created up front so listeners can attach at
 * once.
 */
using UnityEngine;
using UnityEngine.Events;

namespace LOG
{
    //データ格納用のクラス
    public class LogyData
    {
        public int Count;
        public int Total;
    }

    public class LogManager_in
    {
        public UnityEvent EndEvent = new UnityEvent();
    }
}
