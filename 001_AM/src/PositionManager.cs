using UnityEngine;

/// <summary>
/// The stage positions of the characters, as set per EPOS in the system master's
/// CharacterPositionPrm.
/// </summary>
public static class PositionManager
{
    /// <summary>
    /// The position set for ePOS. The first entry with that ePOS counts; a position with no entry
    /// is the origin.
    /// </summary>
    public static Vector3 GetPOS(COMDATA.EPOS ePOS)
    {
        var positions = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.CharacterPositionPrm.characterPositions;
        var position = positions.Find(p => p.ePOS == ePOS);
        return position != null ? position.POS : Vector3.zero;
    }
}
