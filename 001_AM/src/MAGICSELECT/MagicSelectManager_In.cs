/*
 * Plain data holders with public fields and no behaviour: a bundle of selection inputs and
 * callbacks, a reward pairing a slot with a character, an enhancement cost, and a list of
 * Singular.
 */
using System.Collections.Generic;
using DIFF;
using UnityEngine;
using UnityEngine.Events;

namespace MAGICSELECT
{
    public class MagicSelectManager_In
    {
        public MagicReward magicReward;
        public UnityEvent EndEvent;
        public UnityEvent EndEvent_UI;
        public UnityEvent CancelEvent;
        public ESELECTMAGICMODE eSELECTMAGICMODE;
        public EnhanceData enhanceData;
        public List<Singular> Singulars;
        public ESELECTMAGICMODE_SUB eSELECTMAGICMODE_SUB;
        public MAGIC.ERARITY eRARITY;
        public MAGIC.EMAGICTYPE eMAGICTYPE;
        public int SEQ;
        public bool ReplaceCard;
    }

    public class MagicReward
    {
        public MAGIC.MagicSlotData magicSlotData;
        public CHAR.ECHARAID eCHARAID;
    }

    /// <summary>
    /// Serializable lets Unity store and edit these fields in serialized assets and inspectors.
    /// </summary>
    [System.Serializable]
    public class EnhanceData
    {
        public ECOSTTYPE eCOSTTYPE;
        public int CostNum;
        public int Value;
    }

    /// <summary>
    /// Wrapping the list in a serializable class lets Unity's serializer handle it.
    /// </summary>
    [System.Serializable]
    public class SingularData
    {
        public List<Singular> SINGULARS;
    }
}
