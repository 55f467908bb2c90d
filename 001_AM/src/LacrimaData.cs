/*
 * Serializable lacrima ID with a current count and record total, plus a set of base lacrima
 * values.
 */
using UnityEngine;

[System.Serializable]
public class LacrimaData
{
    public LA.ELACRIMAID eLACRIMAID;
    public int Number;
    public int TotalLacrimaNum;     //歴代最大取得数

    public LacrimaData()
    {
        
    }

    /// <summary>
    /// Leaves TotalLacrimaNum at 0; only the ID and count are set.
    /// </summary>
    public LacrimaData(LA.ELACRIMAID id, int num)
    {
        Number = num;
        eLACRIMAID = id;
    }
}
[System.Serializable]
public class BaseLacrimaData
{
    public int Life;
    public int Magic;
    public int red;
    public int Blue;
    public int Green;
    public int Yellow;
}
