namespace ITEM
{
	/// <summary>
	/// IT_RedBeeDrop, IT_RandomStatusWhite and IT_HighResurrection come last, in that order: the steal
	/// check tests IT_RedBeeDrop plus 0 to 2 and IT_RandomStatusWhite plus 0 to 7, so only these three
	/// IDs fall in those ranges.
	/// </summary>
	public enum EITEMID
	{
		IT_Recoveryagents_not_use,
		IT_goldenlabyrinthfish,
		IT_Meet_B,
		IT_goldenlabyrinthmushroom,
		IT_Exball,
		IT_Hotaru,
		IT_Water,
		IT_NetherApple,
		IT_Mahidake,
		IT_ShibirePotion,
		IT_Masodake,
		IT_MasoPotion,
		IT_Noroidake,
		IT_NoroiPotion,
		IT_Koridake,
		IT_KoriPotion,
		IT_RedBeeDrop,
		IT_RandomStatusWhite,
		IT_HighResurrection,
	}
}
