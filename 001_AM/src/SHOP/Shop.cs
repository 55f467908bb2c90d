/*
 * Per-item shop settings: how many to sell and a lottery probability, with a magic ID added for
 * magic entries.
 */
using System;
using UnityEngine;

namespace SHOP
{
    [Serializable]
    public class ShopIndividualProb
    {
        [Header("販売個数")]
        public int Num;
        [Header("抽選確率(0-10f)")]
        [Range(0f, 100f)]
        public float PROB = 10f;
    }

    [Serializable]
    public class MAGICPROB: ShopIndividualProb
    {
        public MAGIC.EMAGICID ID;
    }
}
