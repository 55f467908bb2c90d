/*
 * Serializable master data for abilities. A ScriptableObject holds a list of abilities for each
 * character, plus icon link data in which each matrix cell lists directions that each point to
 * another cell by its MatrixID. StatusCondition pairs a value type with an integer.
 */
using System;
using System.Collections.Generic;
using ABILITY;
using BU;
using COMDATA;
using CHAR;
using CUT;
using CUTOBJ;
using UnityEngine;

namespace ABILITYTABLE
{
    /// <summary>
    /// アビリティマスターワーク本体（マスター）
    /// </summary>
    [CreateAssetMenu(fileName = "AbilityTable", menuName = "Masters/AbilityTable")]
    public class AbilityTableMaster : ScriptableObject
    {
        /// <summary>
        /// Each entry is keyed by CHARAID, but nothing here stops two entries from sharing the same
        /// character id.
        /// </summary>
        public List<AbilityTable> ABILITYTABLES = new List<AbilityTable>();
        public List<AbilityIconLinkData> LinkDatas;
    }

    [Serializable]
    public class AbilityTable
    {
        public ECHARAID CHARAID;
        public List<EABILITID> ABILITYs;
    }

    [Serializable]
    public class AbilityIconLinkData
    {
        public int MatrixID;
        public List<AbilityLinkWay> LinkWays;
    }

    [Serializable]
    public class AbilityLinkWay
    {
        public EABILITYICONWAY Way;
        public int LinkMatrixID;
    }

    [ Serializable]
    public class StatusCondition
    {
        public EVALUTYPE ID;
        public int VALUE;
    }
}
