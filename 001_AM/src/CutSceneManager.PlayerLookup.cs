using UnityEngine;

public partial class CutSceneManager : MonoBehaviour
{
    /// <summary>
    /// Locals of InstantiatePlayer: the character resolved from the master for the party member
    /// to spawn.
    /// </summary>
    private sealed class PlayerLookup
    {
        public CutSceneManager owner;
        public CHAR.Chara chara;
        public CHAR.Chara ptmenber1;

        /// <summary>
        /// Looks the ID up in the character master; both stay null when it is not there.
        /// </summary>
        internal void FindChara(CHAR.ECHARAID eCHARAID)
        {
            chara = owner._charaMaster.Charas.Find(ch => ch.ID == eCHARAID);
            ptmenber1 = chara;
        }
    }
}
