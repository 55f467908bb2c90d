using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The MP gauge of a status panel: one pip per MP point. Held MP is filled; the MP that the
/// chosen magics will spend shows in the planned colour (the select colour while a magic is being
/// chosen).
/// </summary>
public class BDUIMpManager : MonoBehaviour
{
    [SerializeField] private List<Image> _mpPips = new List<Image>();
    [SerializeField] private Color _colorFull = Color.white;
    [SerializeField] private Color _colorEmpty = new Color(1f, 1f, 1f, 0.2f);
    [SerializeField] private Color _colorPlanned = new Color(1f, 0.92f, 0.016f, 1f);
    [SerializeField] private Color _colorSelect = Color.red;

    private int _currentMp;

    /// <summary>
    /// Fills the first mp pips.
    /// </summary>
    public void UpdateMp(int mp)
    {
        _currentMp = mp;
        for (int i = 0; i < _mpPips.Count; i++)
        {
            _mpPips[i].color = i < mp ? _colorFull : _colorEmpty;
        }
    }

    /// <summary>
    /// Of the currentMp filled pips, the last mpCost are planned to be spent.
    /// </summary>
    public void SetPlannedMp(int currentMp, int mpCost, bool select = false)
    {
        UpdateMp(currentMp);
        int from = Mathf.Max(currentMp - mpCost, 0);
        for (int i = from; i < currentMp && i < _mpPips.Count; i++)
        {
            _mpPips[i].color = select ? _colorSelect : _colorPlanned;
        }
    }

    /// <summary>
    /// No MP planned: back to the held MP.
    /// </summary>
    public void ClearPlannedMpost()
    {
        UpdateMp(_currentMp);
    }
}
