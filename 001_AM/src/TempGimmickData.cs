/// <summary>
/// One stat-changing gimmick: it starts on turn StartTurn and lasts EffectTime turns, then the
/// changed stat gets PrmChangeValueMemory back. A rising gimmick names its stat in PrmRisingPRM,
/// any other in PrmChangeTarget.
/// </summary>
[System.Serializable]
public class TempGimmickData
{
    public int StartTurn;
    public int EffectTime;
    public bool PrmRisingFlg;
    public COMDATA.ETARGETPRM PrmRisingPRM;
    public COMDATA.ETARGETPRM PrmChangeTarget;
    public int PrmChangeValueMemory;
}
