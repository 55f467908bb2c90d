using System.Collections.Generic;

namespace TE
{
    /// <summary>
    /// One battle terrain: the buffs and debuffs it gives each combatant, and the effects and
    /// objects shown for it.
    /// </summary>
    [System.Serializable]
    public class TerrainEffect
    {
        public E_TERRAIN_ID ID;
        public List<BU.BuffDebuffIndividualData> BUFFDEBUFFIDs = new List<BU.BuffDebuffIndividualData>();
        public List<TerrainViewFx> BattleTerrainFxs = new List<TerrainViewFx>();
        public List<TerrainViewObj> BattleTerrainObjs = new List<TerrainViewObj>();
    }
}
