using UnityEngine;

namespace DECK
{
    /// <summary>
    /// One deck bonus: its kind and value, and the element it powers for POWER bonuses.
    /// </summary>
    [System.Serializable]
    public class DeckBonus
    {
        public EDECKBONUSID ID;
        public EDECKBONUSTYPE TYPE;
        public float VALUE;
        public COMDATA.EELEMENT EELEMENT;
        public Sprite ICON;
    }
}
