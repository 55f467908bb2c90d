/*
 * One step of a dungeon sequence: its type, room type and cut ID, plus the enemy groups or rewards
 * it holds.
 */
using System.Collections.Generic;

using CUT;



public class DSteps
{
	#region Data

	public ESTEPTYPE eSTEPTYPE;

	public EV.EROOMTYPE ID;
	public ECUTID CUTID;

	#region Battle
	public List<EnemyGroup> EnemyGroups;
	#endregion
	#region Reward
	public int Money;
	public ItemData RewardItemDatas;

	public ABILITY.Ability AbilityDatas;
	#endregion
	#endregion

	public DSteps Clone()
	{
		// Shallow copy: the EnemyGroups list and reward objects stay shared with the source.
		return (DSteps)this.MemberwiseClone();
	}
}
