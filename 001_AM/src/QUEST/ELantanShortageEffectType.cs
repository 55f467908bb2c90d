/*
 * Type of Quest.eLANTAN_SHORTAGE_EFFECT_TYPE; it declares no members, so only zero exists.
 */
namespace QUEST
{
	public enum ELantanShortageEffectType
	{
	}
}
