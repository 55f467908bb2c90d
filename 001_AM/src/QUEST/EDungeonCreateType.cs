/*
 * Ways a floor's dungeon is built, chosen per floor through QuestDetails.EDUNGEON_CREATE_TYPE.
 */
namespace QUEST
{
	public enum EDungeonCreateType
	{
		CreateNeeded,
		LoadingMapFree,
		LoadingMap,
		LoadingMapSolo,
		LoadingMapTeamNeeded,
		LoadingMapFreeNeeded,
		CreateRandamall,
		SC_S1F,
		SC_S2F,
		SC_S3F,
		SC_M1F,
		SC_M2F,
	}
}
