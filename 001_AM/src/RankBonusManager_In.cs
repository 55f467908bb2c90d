/*
 * Carries one end event, created at construction so listeners can be added immediately.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// ランクボーナス表示に渡す終了イベント。
/// </summary>
public class RankBonusManager_In
{
    public UnityEvent EndEvent = new UnityEvent();
}
