/*
 * MemoryLacryma stores a saved loadout: ability IDs and matrices, magic slots and IDs, deck and
 * book cover, flex chains, and base stats. Clone is shallow, so its lists are shared with the
 * source. The two list-clone methods return separate lists, and the slot version also clones each
 * slot. FlexChain ties an ability to a pair of magic IDs.
 */
using System.Collections.Generic;

using DG.Tweening;


using QUEST;
[System.Serializable]
public class MemoryLacryma
{
	public int UID;

	public List<ABILITY.EABILITID> AbilityIds = new List<ABILITY.EABILITID>();

	public List<ABILITY.AbilityMatrix> AbilityMatrices = new List<ABILITY.AbilityMatrix>();

	public int slotNo;

	public List<MAGIC.MagicSlotData> MagicList = new List<MAGIC.MagicSlotData>();
	public List<MAGIC.EMAGICID> EMAGICIDs = new List<MAGIC.EMAGICID>();

	public int DeckName;

	public BookCover bookCover = new BookCover();

	public List<FlexChain> flexChains = new List<FlexChain>();


	public int Hp;
	public int Mp;
	public int MpGain;
	public int Atk;
	public int Def;
	public int Spd;
	public int Luc;


	/// <summary>
	/// Use it with the list clones when the copy's lists will be edited.
	/// </summary>
	public MemoryLacryma Clone()
	{
		return (MemoryLacryma)this.MemberwiseClone();
	}

	public List<MAGIC.EMAGICID> EMAGICIDClone()
	{
		List<MAGIC.EMAGICID> clone = new List<MAGIC.EMAGICID>();
		foreach (var item in EMAGICIDs)
		{
			clone.Add(item);
		}
		return clone;
	}

	public List<MAGIC.MagicSlotData> MagicSlotDataClone()
	{
		List<MAGIC.MagicSlotData> clone = new List<MAGIC.MagicSlotData>();
		foreach (var item in MagicList)
		{
			clone.Add(item.Clone());
		}
		return clone;
	}
}

[System.Serializable]
public class FlexChain
{
	public ABILITY.EABILITID eABILITID;
	public MAGIC.EMAGICID magicId_A;
	public MAGIC.EMAGICID magicId_B;
}
