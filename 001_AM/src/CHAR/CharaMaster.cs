/*
 * Unity asset that holds a character list and edits every entry in place: one method strips four
 * hate-buff ability IDs from each character, and the other clears each character's playable flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CHAR
{
    [CreateAssetMenu(fileName = "Chara", menuName = "Masters/Chara", order = 0)]
    public class CharaMaster : ScriptableObject
    {
        public List<Chara> Charas       = new List<Chara>();

        ///<summary>
        /// HATEをデリートする
        /// </summary>
        public void DelHate()
        {
            Charas.ForEach(ch =>
            {
                // RemoveAll drops every copy of the ID, so duplicates go too, and a character
                // without it is left unchanged.
                ch.eABILITIEs.RemoveAll(a=>a == ABILITY.EABILITID.AB_BUFF_HATE_Start);
                ch.eABILITIEs.RemoveAll(a=>a == ABILITY.EABILITID.AB_BUFF_HATE_MPSave);
                ch.eABILITIEs.RemoveAll(a=>a == ABILITY.EABILITID.AB_BUFF_HATE_Break);
                ch.eABILITIEs.RemoveAll(a=>a == ABILITY.EABILITID.AB_BUFF_HATE_Dying);
            });
        }

        public void PLAYABLE_OFF()
        {
            Charas.ForEach(ch =>
            {
                ch.PLAYABLEFLG = false;
            });
        }
    }
}
