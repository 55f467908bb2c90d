/*
 * Serializable shop stock data: a ShopTable keyed by ID bundles one table per kind of goods
 * (items, amulets, lacrima, magic). Each table derives from TableProb and holds a list of entries.
 * The item, lacrima and amulet entry classes derive from ShopIndividualProb and add only the ID of
 * what they sell.
 */
using System.Collections.Generic;


namespace SHOP
{
    [System.Serializable]
    public class ShopTable
    {
        public ESHOPTABLEID ID;
        public ItemShopTable itemShopTable;
        public AmuletShopTable amuletShopTable;
        public LacrimaShopTable lacrimaShopTable;
        public MagicShopTable magicShopTable;

        /// <summary>
        /// MemberwiseClone makes a shallow copy. The clone gets its own ID value but shares the
        /// four sub-table objects, and their lists, with the source, so editing an entry through
        /// the clone also edits the original.
        /// </summary>
        public ShopTable Clone()
        {
            return (ShopTable)MemberwiseClone();
        }
    }

    [System.Serializable]
    public class MagicShopTable : TableProb
    {
        public List<MAGICPROB> mAGICPROBs;
    }

    [System.Serializable]
    public class AmuletShopTable : TableProb
    {
        public List<AMULETROB> aMULETROBs;
    }

    [System.Serializable]
    public class LacrimaShopTable : TableProb
    {
        public List<LACRIMAPROB> lACRIMAPROBs;
    }

    [System.Serializable]
    public class ItemShopTable : TableProb
    {
        public List<ITEMPROB> iTEMPROBs;
    }

    [System.Serializable]
    public class ITEMPROB : ShopIndividualProb
    {
        public ITEM.EITEMID ID;
    }

    [System.Serializable]
    public class LACRIMAPROB : ShopIndividualProb
    {
        public LA.ELACRIMAID ID;
    }

    [System.Serializable]
    public class AMULETROB : ShopIndividualProb
    {
        public AMULET.EAMULETID ID;
    }
}
