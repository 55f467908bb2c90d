/*
 * Inspector-filled display settings for the UI: ScreenBDUIVariable gathers one settings group per
 * area (menu layout, navigation, lantern, items, lacrima panel, system messages, status text,
 * action order list and default sorting layers). The icon classes map a value type, optionally per
 * character, or a magic type to a sprite. Every class here is plain serializable data with no
 * behavior. BDUIMenu is declared partial, so its other parts may add members.
 */
using System.Collections.Generic;
using UnityEngine;


namespace SYS
{
    [System.Serializable]
    public partial class BDUIMenu
    {
        public Vector3 TitlePos;
        public float ButtonMenuAddPosX;
        public float ButtonMenuAddPosY;
        public Vector3 NextPos;
        public Vector3 BackPos;
        public Vector3 SubTitlePos;
        public Vector3 CurMenuPosition;

    }

    /// <summary>
    /// Root settings object that the UI reads its groups from; each field is a separate
    /// serializable group, edited independently in the inspector.
    /// </summary>
    [System.Serializable]
    public class ScreenBDUIVariable
    {
        public BDUIMenu bDUIMenuVariable;

        public BDUINavigationVariable bDUINavigation;
        public BDUILantanVariable bDUILantanVariable;
        public BDUIItemVariable bDUIItem;
        public BDUILacrimaVariable BDUILacrimaVariable;

        public BDUISystemMessageVariable BDUISystemMessage;
        public BDUIStatusVariable BDUISystemStatus;

        public BUIActionOrderListVariable BUIActionOrderListVariable;

        public DefaultOrderInLayerPrm DefaultOrderInLayerPrm;

    }

    /// <summary>
    /// Keys on both a value type and a character ID, so one value type can carry a different sprite
    /// for each character.
    /// </summary>
    [System.Serializable]
    public class SystemStatusIcon
    {
        public COMDATA.EVALUTYPE ID;

        public CHAR.ECHARAID CHARAID;
        public Sprite ICONIMAGE;
    }

    [System.Serializable]
    public class SystemMagicTypeIcon
    {
        public MAGIC.EMAGICTYPE ID;

        public Sprite ICONIMAGE;
    }

    [System.Serializable]
    public class BUIActionOrderListVariable
    {
        public float OrderObjectYPosOffset;
    }


    [System.Serializable]
    public class BDUISystemMessageVariable
    {
        /// <summary>
        /// Warning messages use WarnMessageOffsetPos, textSizeWarning and ColorWarning in place of
        /// the normal size and color, on top of the base MessagePos.
        /// </summary>
        public Vector3 MessagePos;
        public Vector3 WarnMessageOffsetPos;
        public float textSizeNomal;
        public float textSizeWarning;

        public Color ColorNomal;
        public Color ColorWarning;
    }

    [System.Serializable]
    public class BDUINavigationVariable
    {
        [Header("詳細モードのアミュレットのオーダー")]
        public int AmuletOrder;
    }

    [System.Serializable]
    public class BDUILantanVariable
    {
        [Header("ランタンアビリティ解放条件)")]
        public CUT.ECUTID OpenLantanAbility;
    }


    [System.Serializable]
    public class BDUIStatusVariable
    {
        public Vector3 TextPosOffset;
    }

    [System.Serializable]
    public class BDUIItemVariable
    {
        /// <summary>
        /// Gray-scale and default colors are the two tints an item entry can be drawn with; the
        /// three ColorUseItem colors tint HP heal, MP heal and damage results.
        /// </summary>
        public Color ColorGrayScale;
        public Color ColorDefault;
        public float DungeonFontSize;
        public float BattleFontSize;

        public Color ColorUseItemHpHeal;
        public Color ColorUseItemMpHeal;
        public Color ColorUseItemDamage;

        public List<COMDATA.VolumeParm> VolumeParmsItemEffectDungeon;


        public Vector3 DiscriptionBoxPos;

        /// <summary>
        /// Item bag layout: the start width offset, the width of each item and the bag height
        /// together set where item slots sit.
        /// </summary>
        public float itemBagStartWidthOffset;
        public float itemWidth;
        public float itemBagHight;

        /// <summary>
        /// The trash box moves between these two positions when it opens and closes.
        /// </summary>
        public Vector3 itemTrashBoxOpenPos;
        public Vector3 itemTrashBoxClosePos;


        /// <summary>
        /// Two sorting-layer presets for the item UI: one for when the status view is closed, one
        /// for when it is open.
        /// </summary>
        public CustomOrderInLayerPrm statusClose;
        public CustomOrderInLayerPrm statusOpen;

    }

    [System.Serializable]
    public class BDUILacrimaVariable
    {
        /// <summary>
        /// The two-argument Vector3 constructor leaves z at 0; this value holds only until a
        /// serialized value replaces it.
        /// </summary>
        public Vector3 LacrimaObjPos = new Vector3(506.0f, -123.0f);
        public float ViewPosY;
        public float ViewPosY_Offset;
        public float ViewPosX;
        public float ViewPosX_Right;
        public float ViewPosXDefault;

        /// <summary>
        /// Wait times for the lacrima panel's count and move steps; MoveRigetWaitTime is kept apart
        /// from MoveWaitTime.
        /// </summary>
        public float CountWaiteTime;
        public float MoveWaitTime;
        public float MoveRigetWaitTime;
    }

}
