/*
 * Holds the data of one cut step as a serializable class, so Unity can keep lists of it in
 * CutScene.BEHAVIORs inside a CutSceneMaster asset. Fields are grouped by kind of step, and each
 * group that acts on an object has its own ID_DATA, so one step can name different objects in
 * MOVE_ID, CHARA_SHAKE_ID, CHARAFADE_ID and TALK_ID. Every class-typed field and list starts as a
 * new, empty instance, so a Behavior made with new can be read without null checks; Sprite and
 * VolumeProfile fields start null. DungeonBackground and DungeonEntry are small records nested in
 * two of the groups.
 */
using System.Collections.Generic;
using COMDATA;
using UnityEngine;
using UnityEngine.Rendering;

namespace CUT
{
    /// <summary>
    /// One step of a cut scene. TYPE says what the step does; only the fields of that kind of step
    /// are read.
    /// </summary>
    [System.Serializable]
    public class Behavior
    {
        /// <summary>
        /// TYPE has no initializer, so a Behavior made in code starts at value 0 of EBHAVIORTYPE.
        /// </summary>
        public EBHAVIORTYPE TYPE;
        public string TAG;
        public int BSEQ;
        public ECUTID CLAERCUTID;
        public float WAITBUTTONDURATION;
        public float WAIT_DURATION;
        public float FADEIN_DURATION;

        // Background
        public Sprite BG;
        public int ORDER_OFFSET;
        public Sprite BGMaskSprite;
        public Vector3 BGSpriteMaskScale;
        public Sprite LastBossCutBackGround;
        /// <summary>
        /// A fresh step gets its own DungeonBackground with all three flags false and offset 0; a
        /// Clone shares this object with the original.
        /// </summary>
        public DungeonBackground DUNGEON_BACKGROUND = new DungeonBackground();
        public Vector3 SCROLL_DIRECTION_AND_SPEED;
        public float SCROLL_DURATION;

        // Instantiation
        public ID_DATA INSTANTIATE_ID = new ID_DATA();
        /// <summary>
        /// Without an initializer POS starts at EPOS.DF_CENTER, the member with value 0, and
        /// SETPOS_POS does the same.
        /// </summary>
        public EPOS POS;
        public bool DIRECTPOSFLG;
        public Vector3 DIRECTPOS;
        public int SORTINGORDER;
        public string TRIGGER;
        public bool LOOP;
        public bool INSTANTIATE_FLIP;
        public float INSTANTIATE_FADE_DURATION;
        /// <summary>
        /// Color fields here start as (0,0,0,0), fully transparent black, when a step is built in
        /// code.
        /// </summary>
        public Color INSTANTIATE_FADE_START_COLOR;
        public Color INSTANTIATE_FADE_END_COLOR;
        public bool RED_EYE;
        public Vector3 EYE_OFFSET;
        public bool OBJECT_INIT_FX_SWITCH;
        public bool OBJECT_INIT_LIGHT_SWITCH;
        public bool OBJECT_FX_SWITCH_FLG;
        public bool OBJECT_LIGHT_SWITCH_LG;
        /// <summary>
        /// Every ID_DATA field is a separate instance whose OBJIDTYPE starts at CHARACTER, the
        /// first member of EOBJIDTYPE.
        /// </summary>
        public ID_DATA STOP_ID = new ID_DATA();

        // Shadow
        public Sprite SHADOW_SPRITE;
        public Color SHADOW_COLOR;
        /// <summary>
        /// SHADOW_SIZE and the other Vector3 fields start at (0,0,0) when unset.
        /// </summary>
        public Vector3 SHADOW_SIZE;
        public Vector3 SHADOW_POS;
        public Vector3 SHADOW_POS_OFFSET;

        // Animation and movement
        public ID_DATA ANIMATE_ID = new ID_DATA();
        public string ANIMATE_TRIGGER;
        /// <summary>
        /// ANIMATE_TRIGGER and ANIMATE_TRIGGERs are independent fields; the list starts empty, not
        /// null.
        /// </summary>
        public List<string> ANIMATE_TRIGGERs = new List<string>();
        public float ANIMATE_DURATION;

        public ID_DATA MOVE_ID = new ID_DATA();
        public string MOVE_PRE_TRIGGER;
        public string MOVE_POST_TRIGGER;
        public Vector3 MOVE_MOVEROTATE;
        public bool MOVE_DIRECTPOSFLG;
        public Vector3 MOVE_DIRECTPOS;
        public float MOVE_DURATION;
        public bool NO_DELAY;

        public ID_DATA SETPOS_ID = new ID_DATA();
        public EPOS SETPOS_POS;
        public bool SETPOS_DIRECTPOSFLG;
        public Vector3 SETPOS_DIRECTPOS;
        public string SETPOS_TRIGGER;

        public ID_DATA FLIP_ID = new ID_DATA();

        public ID_DATA CHARA_SHAKE_ID = new ID_DATA();
        public float CHARA_SHAKE_DURATION;
        public float CHARA_SHAKE_STRENGTH;
        public int CHARA_SHAKE_VIBRATION;

        public ID_DATA CHARAFADE_ID = new ID_DATA();
        public float CHARAFADE_DURATION;
        public float CHARAFADE_DURATION_SUB;

        // Camera
        public CameraControl CAMERACONTROL = new CameraControl();
        public float CAMERA_SHAKE_DURATION;
        public float CAMERA_SHAKE_STRENGTH;
        public int CAMERA_SHAKE_VIBRATION;
        /// <summary>
        /// CAMERA_TARGET starts at ECAMERAPOS.NONE, value 0.
        /// </summary>
        public ECAMERAPOS CAMERA_TARGET;
        public ID_DATA SETCAMERA_ID = new ID_DATA();
        /// <summary>
        /// SETCAMERA_PROCAMERA and TALK_PROCAMERA are separate ProCameraData objects, so zoom
        /// values set on one do not show up in the other, except between a step and its Clone,
        /// which share both.
        /// </summary>
        public ProCameraData SETCAMERA_PROCAMERA = new ProCameraData();
        public float SETCAMERADURATION;

        // Fade to black / from black
        public float AM_DURATION;
        public float AM_DURATION_SUB;

        // Talk
        public ID_DATA TALK_ID = new ID_DATA();
        public ECUTTALK eCUTTALK;
        public string TALKSCRIPT;
        public string TALK_TRIGGER;
        public bool TALK_OVERRIDENAME;
        public int TALK_CHANGE_BSEQ_VALUE_NAME;
        public bool TALK_CHANGE_MAIN_VALUE_NAME;
        public bool TALK_FACEGRADIENT;
        public ProCameraData TALK_PROCAMERA = new ProCameraData();
        public bool ZoomFlg;
        public CINEMA.CINEMA_FACETYPE FACETYPE;
        /// <summary>
        /// ETALK_ANIME_TYPE has no named members, so FUKIDASHITYPE holds 0 unless another number is
        /// cast into it.
        /// </summary>
        public ETALK_ANIME_TYPE FUKIDASHITYPE;
        public float FUKIDASHI_DURATION;
        public bool FUKIDASHI_FLIP;
        public int FUKIDASHI_SORTINGORDER;
        public float FUKIDASHIADDJUST_X;
        public float FUKIDASHIADDJUST_Y;
        public StoryViewData STORY = new StoryViewData();
        public float STORY_DURATION;
        public bool NEXT_STORY_CANCEL;

        // Name board
        public ID_DATA NAMEBOARD_ID_DATA = new ID_DATA();
        public ENAMEBOARD NAMEBOARD_POS;
        public float NAMEBOARD_ADJUSTY;
        public bool NAMEBOARD_ADD;
        public bool NAMEBOARD_GUILD;
        public bool NAMEBOARD_SWICH_CHARAID_FLG;
        public float NAMEBOARD_AWAY_DURATION;

        // Sound
        public bool AUDIOFLG;
        public AUDIO.EBGM EBGM;
        public float VOLUME;
        public float PITCH;
        public bool INITVOLUME;
        public AUDIO.ESE ESE;
        /// <summary>
        /// ESE is a single value and ESEs a separate list that starts empty.
        /// </summary>
        public List<AUDIO.ESE> ESEs = new List<AUDIO.ESE>();
        public int SE_LOOP_COUNT;
        public float SE_LOOP_DURATION;

        // Post processing
        public List<VolumeParm> VOLUMEPARMS = new List<VolumeParm>();
        public VolumeProfile VOLUME_PROFILE;
        public float VOLUME_DURATION;

        // Choices
        public ESYSTEM_TEXT_LOCALIZATION_KEY TEXT_QATITLE;
        public List<CutButtonData> CUTQABUTTONDATAS = new List<CutButtonData>();
        public int RANDOM_QA;
        public bool QAFADE;
        public bool WIDEBUTTON;
        public bool HORIZONTAL_NAVI_FLG;
        public bool SWICH_CHARAID;
        /// <summary>
        /// TTIMINGDATA starts with an empty TTIMINGs list of EventTiming entries.
        /// </summary>
        public TimingButtonData TTIMINGDATA = new TimingButtonData();
        /// <summary>
        /// Each SubCutProb gives a sub cut and a chance from 0 to 1; a choice button carries its
        /// own list in CutButtonData.SUBCUTPROBs.
        /// </summary>
        public List<SubCutProb> SUBCUTPROB = new List<SubCutProb>();

        // Battle
        public EnemyGroupData ENMEYGROUP = new EnemyGroupData();
        public bool BATTLE_AUDIOFLG;
        public AUDIO.EBGM BATTLE_EBGM;
        public float BATTLE_DURATION;
        public bool BATTLE_LOOP;
        public bool BATTLE_BOSS_BATTLE_FLG;
        public DUN.EDUNGEONID BATTLE_OVERIDE_DUNGEON_ID;
        public MAGIC.EMAGICID BATTLE_eMAGICID_ADD;

        // Rewards and parameters
        public QUEST.Reward REWARD = new QUEST.Reward();
        public float LOST_VALUE_F;
        public float HEAL_VALUE_F;
        public float LOST_MAXHP_VALUE;
        public int GET_MAXMP_VALUE;
        public float SALE_RATE;
        public MAGIC.ERARITY eRARITY;
        public MAGIC.EMAGICTYPE eMAGICTYPE;
        public MAGICSELECT.ESELECTMAGICMODE_SUB eSELECTMAGICMODE_SUB;

        // Progress
        public ECUTID ADD_CUTID;
        /// <summary>
        /// REMOVECUTIDs starts empty, so a step with no removals can be looped over without a null
        /// check.
        /// </summary>
        public List<ECUTID> REMOVECUTIDs = new List<ECUTID>();
        public bool CANCEL_CLERARCUT;
        /// <summary>
        /// A fresh DungeonEntry has Tutorial false and both IDs at value 0 of their enums.
        /// </summary>
        public DungeonEntry DUNGEONENTRY = new DungeonEntry();
        public QUEST.EQUESTTYPE EQUESTTYPE;
        public CHAR.ECHARAID ADDPLAYERCHARAID;
        public AMULET.EAMULETID ADDPLAYERCHARA_AMULET;
        public CUTOBJ.EOBJID DOOROBJID;
        public Vector3 DOORPOS;
        public int DOOR_SORTINGORDER;

        // UI
        public List<EUIOBJ> EUIOBJs = new List<EUIOBJ>();
        public List<EUIOBJ> TEMP_DISPLAY_EUIOBJs = new List<EUIOBJ>();
        public float TEMP_DISPLAY_DURATION;
        public bool CINEMA_UI_SWITCH;
        public CutInText CUTINTEXT = new CutInText();
        public List<SYS.ScreenShortCutData> SHORTCUTDATAs = new List<SYS.ScreenShortCutData>();
        public bool FRAME_ENABLE;
        public bool LOGO_ENABLE;

        // Credits
        public List<CREDIT.CreditViewData> CREDITs = new List<CREDIT.CreditViewData>();
        public float CREDIT_DURATION;
        public List<CREDIT.EndCreditViewData> END_CREDITs = new List<CREDIT.EndCreditViewData>();
        public float END_CREDIT_DURATION;
        public float END_CREDIT_POS_X;

        // Tutorial
        public List<TUT.TUTORIALID> TUTORIALIDs = new List<TUT.TUTORIALID>();
        public TUT.TUTORIALID START_TUTORIALID;
        public bool NOT_SELECT;
        public Tutorial_Talk TUTORIAL_TALK = new Tutorial_Talk();
        public Tutorial_SpotShow SPOT_SHOW = new Tutorial_SpotShow();
        public int SPOT_SEQ;
        public Tutorial_DUGEON TUTORIAL_DUNGEON = new Tutorial_DUGEON();
        public Tutorial_BATTLE TUTORIAL_BATTLE = new Tutorial_BATTLE();

        /// <summary>
        /// Shallow copy: the ID_DATA, lists and other objects stay shared with the original.
        /// </summary>
        public Behavior Clone()
        {
            // MemberwiseClone returns object, hence the cast. Value fields are copied, so setting
            // clone.DIRECTPOS leaves the original alone, but clone.ESEs.Add(x) also adds to the
            // original's list; give the clone a new list or ID_DATA before changing it per copy.
            return (Behavior)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Which parts of the dungeon's own background a DUNGEON_BACKGROUND step leaves out, and the
    /// sorting offset given to the parts it keeps.
    /// </summary>
    [System.Serializable]
    public class DungeonBackground
    {
        public bool BACKGROUND;
        public bool FX;
        public bool OBJ;
        public int SORTING_ORDER_OFFSET;
    }

    /// <summary>
    /// The quest a DUNGEON_ENTRY step opens, for which character.
    /// </summary>
    [System.Serializable]
    public class DungeonEntry
    {
        public QUEST.EQUESTID QUESTID;
        public CHAR.ECHARAID CHARAID;
        public bool Tutorial;
    }
}
