/*
 * Quest types; each Quest stores one, which accepting its order passes to character select.
 */
namespace QUEST
{
	public enum EQUESTTYPE
	{
		NONE,
		SOLO,
		MULTI,
		MUGEN,
		DOUBLE,
		SERIES,
		MULTRA,
		TWO,
		THREE,
		FOUR,
	}
}
