using UnityEngine;

/// <summary>
/// What one enemy action plate shows: the magic's icon and kind, its predicted value, its target
/// text and its state.
/// </summary>
public class BehaviorPredictionPanel_in
{
    public Sprite MagicIcon;
    public MAGIC.EMAGICTYPE eMAGICTYPE;
    public bool RangeFlg;
    public bool SPfx;
    public int Value;
    public string effect;
    public BUIEnemyStatusPanelManager.EBSTATE eBSTATE;
}
