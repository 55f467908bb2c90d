using System.Collections.Generic;

/// <summary>
/// Successful combos of the current turn, counted per character. Cleared at the start of each
/// turn.
/// </summary>
[System.Serializable]
public class MagicChainCounter
{
    private Dictionary<CHAR.ECHARAID, int> _counts = new Dictionary<CHAR.ECHARAID, int>();

    /// <summary>
    /// Counts one more successful combo for the character.
    /// </summary>
    public void IncrementCount(CHAR.ECHARAID eCHARAID)
    {
        if (_counts.ContainsKey(eCHARAID))
        {
            _counts[eCHARAID]++;
        }
        else
        {
            _counts.Add(eCHARAID, 1);
        }
    }

    /// <summary>
    /// True when a character other than the given one has a combo this turn.
    /// </summary>
    public bool HasOtherCounts(CHAR.ECHARAID eCHARAID)
    {
        foreach (var count in _counts)
        {
            if (count.Key != eCHARAID && count.Value > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// How many characters have a combo this turn.
    /// </summary>
    public int GetCountListSize()
    {
        return _counts.Count;
    }

    public void ClearCounter()
    {
        _counts.Clear();
    }
}
