using System.Collections.Generic;

public partial class TempBattleData
{
    /// <summary>
    /// Stat-changing gimmicks in force in this battle; BattleManager.BattleGimmickCheck restores
    /// each one's remembered value and drops it once its time is over.
    /// </summary>
    public List<TempGimmickData> GimmickData = new List<TempGimmickData>();
}
