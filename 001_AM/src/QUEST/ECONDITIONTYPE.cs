/*
 * Condition kinds for opening a quest; QuestCondition pairs one with its value, cut and quest.
 */
namespace QUEST
{
	public enum ECONDITIONTYPE
	{
		NONE,
		SOLO,
		MULTI,
		KEYCUT,
		KEYQUIEST,
	}
}
