/*
 * Tables for UtilityManager.GetString; CharaInfoManager reads its texts from INPUT.
 */
namespace COMDATA
{
	public enum ESTRINGTABLE
	{
		INPUT,
		SYSTEM_TEXT,
		SYSTEM,
		UI,
	}
}
