/*
 * Declares a Unity asset, made from the Create menu, that stores a list of room event entries.
 * Each entry holds one room type's panel look, effect prefabs, animator, life, placement limits
 * and reward data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EV
{
    [CreateAssetMenu(fileName = "RoomEvent", menuName = "Masters/RoomEvent")]
    public class RoomEventMaster: ScriptableObject
    {
        public List<RoomEvent> EVENTs = new List<RoomEvent>();
    }

    /// <summary>
    /// Serializable so that Unity saves each entry inside the master asset's list and shows its
    /// fields in the Inspector.
    /// </summary>
    [System.Serializable]
    public class RoomEvent
    {
        public EROOMTYPE ID;
        public string NAME;
        public CUT.ECUTID CLEARCUTID;
        public Color COLOR_PANEL_BASE;
        public Texture TEXTURE_PANEL_ICON;

        public GameObject EFFECT_BORN;
        public GameObject EFFECT_READY;
        public GameObject EFFECT_STOP;
        public GameObject EFFECT_FADE;

        public RuntimeAnimatorController ROOM_ANIMATOR;

        public int ROOMLIFEMAX;

        [Tooltip("0以外が指定されている場合、一度生成された後指定ターン数まで生成されない")]
        public int REGENERATIVETURN;

        [Tooltip("0以外が指定されている場合、指定された数以上は連続で配置されない")]
        public int PROHIBIT_CONSECUTIVE;

        public bool FIRST_TURN_NG;
        public bool SECOND_TURN_NG;

        public int VALUE;

        public CUT.ECUTID CUTID;
        public List<ItemData> ITEMs;

        public bool ENDROOM;
    }
}
