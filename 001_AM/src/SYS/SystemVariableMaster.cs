/*
 * Keeps the game's tunable settings in one Unity ScriptableObject asset, created from the
 * Masters/SystemVariable entry of the create menu and edited in the Inspector.
 * SystemVariableMaster only gathers fields. Each field is a [System.Serializable] group class
 * declared below, and some groups nest further groups or lists of small pair classes that join an
 * enum key to a value. None of the types has methods, so nothing here computes or checks a value;
 * the fields are only data. Field initializers give defaults to newly created instances only. Once
 * the asset is saved, Unity's serialized values replace those defaults, and renaming a field drops
 * the value saved under the old name.
 */
using ABILITY;
using DG.Tweening;
using System.Collections.Generic;
using Controller;
using UnityEngine;
using UnityEngine.InputSystem;

namespace SYS
{
    /// <summary>
    /// Adds an entry to the asset create menu under Masters/SystemVariable, with SystemVariable as
    /// the default file name.
    /// </summary>
    [CreateAssetMenu(fileName = "SystemVariable", menuName = "Masters/SystemVariable")]
    public class SystemVariableMaster : ScriptableObject
    {
        #region Screenの変数

        /// <summary>
        /// Header draws this label once, above ScreenCut only; it does not group the fields that
        /// follow in code.
        /// </summary>
        [Header("バトルスクリーンの変数")]
        public ScreenCutVariable                ScreenCut;
        public ScreenBattleVariable             ScreenBattle;
        public ScreenDungeonVariable            ScreenDungeon;
        public ScreenBDUIVariable               ScreenBDUI;
        public ScreenClearDataVariable          ScreenClearData;
        public ScreenGuildVariable              ScreenGuild;
        public ScreenMagicDescriptionVariable   ScreenMagicDescription;
        public ScreenMemberSelectVariable       ScreenMemberSelect;
        public ScreenQuestBoardVariable         ScreenQuestBoard;
        public ScreenQuestOrderVariable         ScreenQuestOrder;
        public ScreenSaveLoadVariable           ScreenSaveLoad;
        public ScreenTitleVariable              ScreenTitle;
        public ScreenRewardVariable             ScreenReward;
        public ScreenSelectMagicVariable        ScreenSelectMagic;
        public ScreenCharaSelectVariable        ScreenCharaSelect;
        /// <summary>
        /// The field has the same identifier as its type, which C# allows; where an expression
        /// could mean either, the field is chosen.
        /// </summary>
        public ScreenLibraryVariable            ScreenLibraryVariable;
        public ScreenRestVariable               ScreenRest;
        public ScreenResultVariable             ScreenResult;
        /// <summary>
        /// The field is named ScreenBookShelf, but its type is BookShelfVarivable, declared below.
        /// </summary>
        public BookShelfVarivable               ScreenBookShelf;
        public ScreenInfomationVariable         ScreenInfomation;

        #endregion

        // Utility系

        public AchieveVarivable                 AchieveVarivable;
        /// <summary>
        /// Utility holds shared board anchor positions, text sizes and pointer movement timing.
        /// </summary>
        public UtilityVariable                  Utility;
        public MaterialVariable                 MaterialVariable;
        /// <summary>
        /// Holds the per-enum display strings and icons gathered in TextMassage below.
        /// </summary>
        public TextMassage                      TextMassage;
        public SystemPrm                        SystemPrm;
        public OptionButtonPrm                  OptionButtonPrm;
        /// <summary>
        /// Debug switches and debug screenshot settings; see DBGPrm.
        /// </summary>
        public DBGPrm                           DBGPrm;

        // カメラ設定
        public MainCameraVariable               MainCameraPrm;
        /// <summary>
        /// UI camera sizes are kept apart from the main camera sizes, so each camera can be tuned
        /// on its own per context.
        /// </summary>
        public UICameraVariable                 UICameraPrm;
        public SystemColor                      SystemColor;

        /// <summary>
        /// Message strings used for shop table errors; see ErrorCode.
        /// </summary>
        public ErrorCode                        errorCode;

        public SystemImage                      SystemImage;

        /// <summary>
        /// Maps each COMDATA.EPOS slot to a world position.
        /// </summary>
        public CharacterPositions               CharacterPositionPrm;

        // シネマティックUI
        public CinematicUiVariable              CinematicUiPrm;

        /// <summary>
        /// Shortcut layouts, looked up per screen and per screen cut.
        /// </summary>
        public ShortCutUiVariable               ShortCutUiPrm;

        // InitSaveData
        public InitSaveData                     initSaveData;

        /// <summary>
        /// The tutorial setup: its input action, its fixed hands, its rewards and its ability
        /// matrices.
        /// </summary>
        public TutorialVariable                 tutorialVariable;

        /// <summary>
        /// Shared prefab references. Any slot left empty in the asset stays null.
        /// </summary>
        public GeneralPrefab                    generalPrefab;

        public MUGENPrm                         mUGENPrm;

        public TIPS                             tIPS;
        
    }

    // ティップス用Tips
    [System.Serializable]
    public class TipsData
    {
        /// <summary>
        /// Localization key for the tip's text. TipsRefs holds the input hints shown with it, in
        /// list order.
        /// </summary>
        public COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY KEY;
        public List<TipsRef> TipsRefs;
    }

    // ティップス用
    [System.Serializable]
    public class TipsRef
    {
        /// <summary>
        /// Long, Arrow and RightClick are independent flags, so one tip entry can set any
        /// combination of them.
        /// </summary>
        public bool Long;
        public bool Arrow;
        public bool RightClick;
        /// <summary>
        /// A key name that takes the place of the binding otherwise taken from inputActions.
        /// </summary>
        public ControllerObjectBase.ActionKeyName overridekey;
        public InputActionReference inputActions;
        /// <summary>
        /// The default of (1, 1, 1) leaves the hint at its unscaled size.
        /// </summary>
        public Vector3 Scale = new Vector3(1, 1, 1);
    }


    // 無限ダンジョン用
    [System.Serializable]
    public class MUGENPrm
    {
        /// <summary>
        /// Header: rank bonus IDs that count in this dungeon mode. The solo and multi lists live in
        /// ScreenResultVariable.
        /// </summary>
        [Header("無限ダンジョンで有効なランクボーナスを指定")]
        public List<DUNRANK.EGUNGEONPOINTID> RankBounus;

        /// <summary>
        /// Header: the status boost given when a member joins the party in this mode.
        /// </summary>
        [Header("無限ダンジョンのPT加入時のステータスブースト")]
        public PTAddStatusBoost pTAddStatusBoost;

        /// <summary>
        /// Header: the shop parameters for this mode.
        /// </summary>
        [Header("ショップのパラメータ")]
        public ShopPrm shopPrm;
    }

    // チュートリアル情報
    [System.Serializable]
    public class TutorialVariable
    {
        /// <summary>
        /// The input action referenced for the book menu button during the tutorial.
        /// </summary>
        public  InputActionReference  BookMenuButton;
        /// <summary>
        /// Separate magic slot lists for turn one and turn two.
        /// </summary>
        public List<MAGIC.MagicSlotData> HandCard_Turn1;
        public List<MAGIC.MagicSlotData> HandCard_Turn2;
        public List<QUEST.RewardData> rewardDatas;
        public List<AbilityMatrix> abilityMatrices;
    }

    // インフォメーションのパラメータ
    [System.Serializable]
    public class ScreenInfomationVariable
    {
        /// <summary>
        /// Position, scale and slot size of the amulet icon, plus the sorting order that decides
        /// which renderers it draws over.
        /// </summary>
        public Vector3 AmuletIconPos;

        public Vector3 AmuletIconScale;

        public Vector2 AmuletSlotIconSize;

        public int AmuletIconSortingOder;

        /// <summary>
        /// Start position, vertical distance, duration and DOTween ease for the information panel's
        /// movement.
        /// </summary>
        public Vector3 FromInformationPanelPos;
        public float MoveY;
        public float MoveDuration;
        public Ease MoveEase;

        /// <summary>
        /// Sound effect ID, taken from AUDIO.ESE.
        /// </summary>
        public AUDIO.ESE GetSE;
    }


    [System.Serializable]
    public class GeneralPrefab
    {
        /// <summary>
        /// GameObject prefabs. Holding them here lets many screens share one reference instead of
        /// each keeping its own.
        /// </summary>
        public GameObject AbilityIcon;
        public GameObject AmuletIcon;
        public GameObject Star;
        public GameObject AchiveStar;
        public GameObject MagicCommand;
        public GameObject ItemIcon;
        public GameObject CutinText;
        public GameObject RankIcon;
        public GameObject MagicPoint;

        /// <summary>
        /// One win prefab per playable character, plus lock, tips board and description-effect
        /// prefabs.
        /// </summary>
        public GameObject NatsuWin;
        public GameObject GrayWin;
        public GameObject ErzaWin;
        public GameObject WendyWin;
        public GameObject LucyWin;
        public GameObject GajilWin;
        public GameObject JubiaWin;
        public GameObject MirajaneWin;
        public GameObject LaxusWin;
        public GameObject GildartsWin;
        public GameObject IceCommandLock;
        public GameObject TipsBoard;
        public GameObject TipsBoardMini;
        public GameObject CommandDescFX;
        public GameObject AmuletDescFX;
        public GameObject BuffTypeiconDescFX;
        public GameObject BuffTypeiconDescFX_UI;
    }
    // InitSaveData
    [System.Serializable]
    public class InitSaveData
    {
        /// <summary>
        /// Despite the field name, this list holds AMULET.EAMULETID values, the amulets listed in
        /// the initial save data.
        /// </summary>
        public List<AMULET.EAMULETID> eABILITIDs;
    }

    [System.Serializable]
    public class MaterialVariable
    {
        /// <summary>
        /// Three material choices: unlit, lit and outline.
        /// </summary>
        public Material Un_lit;
        public Material Lit;
        public Material Outline;
    }

    [System.Serializable]
    public class CinematicUiVariable
    {
        /// <summary>
        /// Start (From) and end (To) positions for the top and bottom cinematic elements.
        /// </summary>
        public Vector3 FromTopPos;
        public Vector3 FromBottomPos;
        public Vector3 ToTopPos;
        public Vector3 ToBottomPos;
        /// <summary>
        /// Showing and hiding have their own durations and eases, so each direction can move at a
        /// different speed and curve.
        /// </summary>
        public float onDuration;
        public float offDuration;
        public Ease onEase;
        public Ease offEase;
    }

    [System.Serializable]
    public class ShortCutUiVariable
    {
        /// <summary>
        /// Shortcuts are looked up by COMDATA.ESCREEN here and by COMDATA.ESCREENCUT in the next
        /// list, each with top and bottom rows.
        /// </summary>
        public List<ScreenShortCut> ScreenShortCuts;
        public List<ScreenCutShortCut> ScreenCutShortCuts;
    }

    [System.Serializable]
    public class ScreenShortCut
    {
        public COMDATA.ESCREEN SCREEN;
        public List<ScreenShortCutData> TopShortCuts;
        public List<ScreenShortCutData> BottomShortCuts;
    }

    [System.Serializable]
    public class ScreenCutShortCut
    {
        public COMDATA.ESCREENCUT SCREENCUT;
        public List<ScreenShortCutData> TopShortCuts;
        public List<ScreenShortCutData> BottomShortCuts;
    }

    [System.Serializable]
    public class ScreenShortCutData
    {

        /// <summary>
        /// The input action whose binding this shortcut displays.
        /// </summary>
        public InputActionReference             INPUT;
        /// <summary>
        /// A plain-text NAME is kept next to the localization key eNAME.
        /// </summary>
        public string                           NAME;
        public COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY eNAME;
        /// <summary>
        /// A key name that takes the place of the one derived from INPUT.
        /// </summary>
        public ControllerObjectBase.ActionKeyName OverRidekeyName;
        /// <summary>
        /// Scale factor; the default of 1.0 keeps the shortcut at its normal size.
        /// </summary>
        public float                            size = 1.0F;
        /// <summary>
        /// New entries are placed at BOTTOM_R unless set otherwise.
        /// </summary>
        public CALBETEC.UI.ESHORTCUTLAYOUT           eSHORTCUTLAYOUT = CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R;
    }

    [System.Serializable]
    public class CharacterPositions
    {
        /// <summary>
        /// The list is not keyed. Each element pairs an EPOS with a position only by sitting in the
        /// same element, and nothing stops two elements from sharing an EPOS.
        /// </summary>
        public List<CharacterPositionVarivable> characterPositions;
    }

    [System.Serializable]
    public class CharacterPositionVarivable
    {
        public COMDATA.EPOS ePOS;
        public Vector3      POS;
    }

    [System.Serializable]
    public class AchieveVarivable
    {
        /// <summary>
        /// Position of the achievement display. A new instance defaults to an InQuart ease and a
        /// 1.0 wait.
        /// </summary>
        public Vector3 POS;
        public Ease eASE = Ease.InQuart;
        public float WaitTime = 1.0F;
    }

    [System.Serializable]
    public class ScreenCharaSelectVariable
    {
        /// <summary>
        /// Cut IDs tied to unlocking the difficulty setting and the talk skip on character select.
        /// </summary>
        public CUT.ECUTID DifficultyReleasID;
        public CUT.ECUTID TalkSkipReleasID;

        /// <summary>
        /// The pointer position is stored as two floats rather than a Vector2.
        /// </summary>
        public float PointerPos_X;
        public float PointerPos_Y;

        /// <summary>
        /// The name board has separate right and left positions.
        /// </summary>
        public Vector3 DescriptionBoardPos;
        public Vector3 NameBoardPosR;
        public Vector3 NameBoardPosL;

        /// <summary>
        /// Long tap wait for this screen, default 1.0. It is a separate field from
        /// SystemPrm.LongTapTime, which has the same default.
        /// </summary>
        public float LongTapWait = 1.0F;
    }

    [System.Serializable]
    public class BookShelfVarivable
    {
        /// <summary>
        /// Sorting-order settings for the book shelf's save view, plus its own long tap wait.
        /// </summary>
        public CustomOrderInLayerPrm customOrderSave;
        public float LongTapWait = 1.0F;
    }
    [System.Serializable]
    public class SystemImage
    {
        /// <summary>
        /// Lists of status icons and magic type icons.
        /// </summary>
        public List<SystemStatusIcon> SystemStatusIcons;
        public List<SystemMagicTypeIcon> SystemMagicTypeIcons;
        /// <summary>
        /// Single sprites used in many places: currency and resource icons, lock icons, name boards
        /// and the dungeon info image.
        /// </summary>
        public Sprite ImageJwaleIcon;
        public Sprite ImageLacrimaIcon;
        public Sprite ImageLacrimaREDIcon;
        public Sprite ImageLantanIcon;
        public Sprite ImageQuestDifficultyIcon;
        public Sprite ImageAmuletSlot;
        public Sprite ImageEvent;
        public Sprite ImageQuestion;
        public Sprite ImageNameBoard_Enemy;
        public Sprite ImageNameBoard_Rest;
        public Sprite ImageFlexIconA;
        public Sprite ImageFlexIconB;
        public Sprite ImageLockICE;
        public Sprite ImageLockType;
        public Sprite ImageMiraFace;
        public Sprite ImageDungeonInfo_sp;
        /// <summary>
        /// Holds one sprite per MAGIC.ESINGULAR ID, as listed in SingularImage.
        /// </summary>
        public List<SingularImage> SingularImages;
    }

    [System.Serializable]
    public class SingularImage
    {
        /// <summary>
        /// ID and ICONIMAGE are paired only by sharing an element.
        /// </summary>
        public MAGIC.ESINGULAR ID;
        public Sprite ICONIMAGE;
    }

    [System.Serializable]
    public class ScreenResultVariable
    {
        /// <summary>
        /// Separate sorting-order settings for the pre-result view and the result view.
        /// </summary>
        public CustomOrderInLayerPrm customOrderPreResult;
        public CustomOrderInLayerPrm customOrderResult;

        /// <summary>
        /// Header: rank bonuses that count in solo dungeons.
        /// </summary>
        [Header("ソロダンジョンで有効なランクボーナスを指定")]
        public List<DUNRANK.EGUNGEONPOINTID> SOLO_RankBounus;

        /// <summary>
        /// Header: rank bonuses that count in multi dungeons.
        /// </summary>
        [Header("マルチダンジョンで有効なランクボーナスを指定")]
        public List<DUNRANK.EGUNGEONPOINTID> MULTI_RankBounus;

        /// <summary>
        /// Timing values for the result sequence. Each has its own default, from 0.2 for the rank
        /// count step up to 2.0 for the finish and clear text waits.
        /// </summary>
        public float FINISH_RESULT_WAIT = 2.0F;
        public float CREAR_DOTEXT_WAIT = 2.0F;
        public float NEXTRANK_DOCOUNT_WAIT = 0.2F;
        public float NEXTRANK_LEVELUP_WAIT = 1.0F;
        public float END_WAIT = 1.0F;
        /// <summary>
        /// Reward panel rise of 50 over a duration of 1. The reward text is offset by 30 and
        /// animates over 0.2 with an OutSine ease.
        /// </summary>
        public float MOVE_Y_EWARDPANEL = 50F;
        public float MOVE_DURATIONL = 1F;
        public float REWARDTEXT_ADJUSTY = 30F;
        public float REWARDTEXT_DURATION = 0.2F;
        public Ease REWARDTEXT_EASE = Ease.OutSine;


    }

    [System.Serializable]
    public class ScreenCutVariable
    {
        /// <summary>
        /// Wait and sorting order used when a BDUI element is picked up.
        /// </summary>
        public float BDUIPickUpWait;
        public int BDUIPickUpOder;
        /// <summary>
        /// Volume parameter list applied during healing, with a duration for the change.
        /// </summary>
        public List<COMDATA.VolumeParm> HEAL_VOLUMEPARMS;
        public float HEAL_VOLUM_DURATION;

        public int Shop_sortingOrder;

        public Vector3  SelectIconPos;
        /// <summary>
        /// BonFireCost is an int cost. The two heal rates below both default to 0.25 and can be
        /// tuned apart, one for the paid case and one for the free case.
        /// </summary>
        public int BonFireCost;

        public float BonFireCostHealRate = 0.25F;
        public float BonFireNoCostHealRate = 0.25F;

        /// <summary>
        /// Wait before termination, default 0.25.
        /// </summary>
        public float TerminateWait = 0.25F;
        public float GuildAdjustY;
    }

    [System.Serializable]
    public class UtilityVariable
    {
        /// <summary>
        /// Anchor positions for information boards. Most are screen edges or corners; the rest are
        /// specific to the shop, the detail view, amulet selection, the library and rooms.
        /// </summary>
        public Vector3 BOARD_TOP;
        public Vector3 BOARD_BOTTOM;
        public Vector3 BOARD_LEFT;
        public Vector3 BOARD_RIGHT;
        public Vector3 BOARD_BOTTOMLEFT;
        public Vector3 BOARD_BOTTOMRIGHT;
        public Vector3 BOARD_TOPLEFT;
        public Vector3 BOARD_TOPRIGHT;
        public Vector3 BOARD_TOPRIGHT_SHOP;
        public Vector3 BOARD_DETAIL;
        public Vector3 BOARD_BOTTOMRIGHT_SELECT_AMULET;
        public Vector3 BOARD_LIB_POS;
        public Vector3 BOARD_ROOM;
        /// <summary>
        /// Text sizes for normal and warning messages.
        /// </summary>
        public float textSizeNomal;
        public float textSizeWarning;

        public Vector3 Popposition;

        /// <summary>
        /// Wait and ease for pointer movement.
        /// </summary>
        public float PointerMoveWait;
        public Ease PointerMoveEase;

    }

    [System.Serializable]
    public class SystemColor
    {
        /// <summary>
        /// Palette for UI states: text, up and down, enabled and disabled, and whether a cost is
        /// met.
        /// </summary>
        public Color SystemColorTextDefult;
        public Color SystemColorUp;
        public Color SystemColorDown;
        public Color SystemColorEnable;
        public Color SystemColorDisable;
        public Color SystemColorCostShortage;
        public Color SystemColorCostDone;
        public Color SystemColorDoneLine;

        /// <summary>
        /// One color per kind of magic value, such as damage, heal, MP heal, guard, buff, debuff
        /// and special.
        /// </summary>
        public Color SystemColorMagicValue_Damage;
        public Color SystemColorMagicValue_Heal;
        public Color SystemColorMagicValue_MpHeal;
        public Color SystemColorMagicValue_Guard;
        public Color SystemColorMagicValue_Buff;
        public Color SystemColorMagicValue_Debuff;
        public Color SystemColorMagicValue_Special;

        public Color SystemColor_CheckRed;
        public Color SystemColor_Yellow;
        public Color SystemColor_Block;
        public Color SystemColor_SOLOEntry_PROGRESS;

        /// <summary>
        /// Ability nodes have three states, locked, opened and earned, each with its own foreground
        /// color and base color.
        /// </summary>
        public Color SystemAbilityLocked;
        public Color SystemAbilityOpend;
        public Color SystemAbilityEarnd;

        public Color SystemAbilityBaseLocked;
        public Color SystemAbilityBaseOpend;
        public Color SystemAbilityBaseEarnd;

        public Color SystemLantanDefult;
        public Color SystemLantanDisable;

        /// <summary>
        /// Alpha colors for hiding an element and for restoring it, with a separate default for
        /// text.
        /// </summary>
        public Color SystemAlphaZero;
        public Color SystemAlphaDefult;
        public Color SystemAlphaDefult_TEXT;

        public Color SystemColoerWarning;
        public Color SystemColorResultTotal;

        /// <summary>
        /// Type-to-color lists. Their elements pair a type with a color, as in ABILITY_TYPE_COLOR
        /// and AMULET_TYPE_COLOR.
        /// </summary>
        public List<ABILITY_TYPE_COLOR> SystemAbilityTypeColors;
        public List<AMULET_TYPE_COLOR> SystemAmuletTypeColors;

        public Color SystemColor_COMBO_CHANCE;
        public Color SystemColor_COMBO_SUCCESS;

        public Color SystemColorItemSelect_BG;
        public Color SystemColorItemSelect_LINE;

        public Color SystemColorCharaStatus_Default;
        public Color SystemColorCharaStatus_Selected;

        /// <summary>
        /// Reward panel colors come in light and dark pairs for the normal, selected, replace and
        /// must-select states.
        /// </summary>
        public Color SystemColorRewardBase;
        public Color SystemColorRewardBase_dark;

        public Color SystemColorRewardBase_Select;
        public Color SystemColorRewardBase_Select_dark;

        public Color SystemColorRewardBase_Replace;
        public Color SystemColorRewardBase_Replace_dark;

        public Color SystemColorRewardText;
        public Color SystemColorRewardText_Select;
        public Color SystemColorRewardText_Replace;

        public Color SystemFailurResultBG;
        public Color SystemFailurResultText;

        public Color SystemColorRewardBase_Select_must;
        public Color SystemColorRewardBase_Select_dark_must;

        public Color SystemBUFF;
        public Color SystemDEBUFF;
        public Color SystemDEBUFF_pop;

        public Color SystemColorSpdungeonLabel;
        public Color SystemColorSpdungeonBackGround_Light;
        public Color SystemColorSpdungeonBackGround;
        public Color SystemColorSpdungeonObject;

        public Color SystemAddCard;

        /// <summary>
        /// The defaults are white at half alpha and a muted purple at half alpha for the disabled
        /// case.
        /// </summary>
        public Color SystemMgaiColor = new Color(1, 1, 1, 0.5F);
        public Color SystemMgaiColorDisable = new Color(0.6F, 0.5F, 0.6F, 0.5F);

        public Color SystemColorMagicValue_SUBKIND;

        /// <summary>
        /// The default is a dark red-brown at half alpha.
        /// </summary>
        public Color SystemAmuletBaseColor = new Color(0.2F, 0.1F, 0.1F, 0.5F);

        public Color SystemColorLostAmuletSelectBG;

        /// <summary>
        /// These constructors take three arguments, so alpha defaults to 1: a near-black red base
        /// and a bright red light.
        /// </summary>
        public Color SystemColorEnemyStatus_SelectedBase = new Color(0.1F, 0.05F, 0.05F);
        public Color SystemColorEnemyStatus_SelectedLight = new Color(1.0F, 0.05F, 0.05F);

        public Color SystemRecordActive;
        public Color SystemRecordInactive;
    }

    [System.Serializable]
    public class ABILITY_TYPE_COLOR
    {
        /// <summary>
        /// Each element pairs an enum value with a COLOR. The list is searched by content, not
        /// indexed by the enum.
        /// </summary>
        public EABILITYTYPE eABILITYTYPE;
        public Color        COLOR;
    }
    [System.Serializable]
    public class AMULET_TYPE_COLOR
    {
        public AMULET.EAMULETYTYPE eAMULETYTYPE;
        public Color        COLOR;
    }
    [System.Serializable]
    public class ScreenRestVariable
    {
        /// <summary>
        /// Groups the rest screen's settings: general, ability, cost and status-up.
        /// </summary>
        public RestVariable         restVariable;
        public RestAbilityVariable  restAbilityVariable;
        public RestCostVariable     restCostVariable;
        public RestStatusUPVariable restStatusUPVariable;
    }

    [System.Serializable]
    public class RestVariable
    {
        /// <summary>
        /// Fade time and sorting order for the rest screen.
        /// </summary>
        public float FadeTime;
        public CustomOrderInLayerPrm customOrderInLayerPrm;
        /// <summary>
        /// The Lacrima IDs and EVALUTYPE values listed for this screen.
        /// </summary>
        public List<LA.ELACRIMAID> eLACRIMAIDs;
        public List<COMDATA.EVALUTYPE> eVALUTYPEs;
        /// <summary>
        /// Number of abilities per page.
        /// </summary>
        public int PageAbilityNum;
        public Vector3 MSG_ADJUST;
        /// <summary>
        /// Wait and ease for the book's movement, with one position for each edge of the screen.
        /// </summary>
        public float BookMoveWait;
        public Ease BookMoveEase;
        public Vector3 BookTopPos;
        public Vector3 BookBottomPos;
        public Vector3 BookLeftPos;
        public Vector3 BookRightPos;
    }

    [System.Serializable]
    public class RestAbilityVariable
    {
        /// <summary>
        /// Volume parameters used when an ability is gained.
        /// </summary>
        public List<COMDATA.VolumeParm> GetAbilityVOLUMEPARMS;
    }

    [System.Serializable]
    public class RestStatusUPVariable
    {
        /// <summary>
        /// Colors for disabled and enabled status-up options.
        /// </summary>
        public Color DisabledColor;
        public Color EnabledColor;
    }

    [System.Serializable]
    public class MainCameraVariable
    {
        /// <summary>
        /// Orthographic-style sizes for each context, plus a position offset and the battle zoom
        /// settings, which only the main camera has.
        /// </summary>
        public float DefalutCameraSize;
        public float DungeonCameraSize;
        public float BattleCameraSize;
        public float GuildCameraSize;
        public Vector3 CameraPosOffset;
        public BattleZoomVariable BattleZoomVariable;
    }

    [System.Serializable]
    public class UICameraVariable
    {
        /// <summary>
        /// The UI camera's counterparts to the main camera's sizes, with no offset or zoom.
        /// </summary>
        public float DefalutCameraSize;
        public float DungeonCameraSize;
        public float BattleCameraSize;
        public float GuildCameraSize;
    }

    [System.Serializable]
    public class DBGPrm
    {
        /// <summary>
        /// Debug toggles, including filling enemy or player HP to maximum.
        /// </summary>
        public bool SwitchDbgCommanFlg;
        public bool DbgFlg;
        public bool EnemyHpMax;
        public bool PlayerHpMax;


        /// <summary>
        /// Header: initial item counts.
        /// </summary>
        [Header("初期アイテム数")]
        public List<ItemData> itemDatas;

        /// <summary>
        /// Header: ignore the lantern ability's cost and usage limits.
        /// </summary>
        [Header("ランタンアビリティのコストと使用制限を踏み倒す)")]
        public bool DBGLantanAbility;
      
        /// <summary>
        /// Header: debug dungeon screenshot settings.
        /// </summary>
        [Header("デバッグ用　ダンジョンスクリーンショット")]
        public DebugDungeonScreenShot debugDungeon;

        /// <summary>
        /// Header: the quest targeted by the debug enemy screenshot. The default is QS_LABYRINTH.
        /// </summary>
        [Header("デバッグ用　敵スクリーンショット 対象クエスト")]
        public QUEST.EQUESTID eQUESTID = QUEST.EQUESTID.QS_LABYRINTH;

    }

    [System.Serializable]
    public class DebugDungeonScreenShot
    {
        /// <summary>
        /// Header: door type, given as a floor type.
        /// </summary>
        [Header("扉の種類")]
        public DS.E_DUNGEON_FLOOR_TYPE E_DUNGEON;

        /// <summary>
        /// Header: the floor of the quest.
        /// </summary>
        [Header("階層クエスト")]
        public int Floor;

        /// <summary>
        /// Header: the target quest, which defaults to QS_LABYRINTH.
        /// </summary>
        [Header("対象クエスト")]
        public QUEST.EQUESTID eQUESTID = QUEST.EQUESTID.QS_LABYRINTH;

        /// <summary>
        /// Header: number of shots, default 1.
        /// </summary>
        [Header("撮影回数")]
        public int ShotNUm = 1;

        /// <summary>
        /// Header: camera distance while shooting. It is an int, default 400.
        /// </summary>
        [Header("撮影時のカメラ距離")]
        public int CameraSize = 400;

        /// <summary>
        /// Header: wait before each shot, default 3.0.
        /// </summary>
        [Header("撮影前のウェイト")]
        public float CameraShotWait = 3.0F;
    }

    [System.Serializable]
    public class SystemPrm
    {
        /// <summary>
        /// Header: turns swipe on or off during dungeons.
        /// </summary>
        [Header("ダンジョン中のSwipe動onoff")]
        public bool DungeonSwipeDisable;

        /// <summary>
        /// Header: default item slot count for SOLO mode. The next two fields give the MULTI and
        /// MUGEN counts.
        /// </summary>
        [Header("SOLOモードのデフォルトのアイテムスロット数)")]
        public int DefultItemSlot_Solo;

        [Header("MULTIモードのデフォルトのアイテムスロット数)")]
        public int DefultItemSlot_Multi;

        [Header("MUGENモードのデフォルトのアイテムスロット数)")]
        public int DefultItemSlot_Mugen;

        /// <summary>
        /// Header: long tap time, default 1.0.
        /// </summary>
        [Header("ロングタップ時間")]
        public float LongTapTime = 1.0F;

        /// <summary>
        /// A cut ID tied to auto-save.
        /// </summary>
        public CUT.ECUTID AutoSaveKeyCut;

        /// <summary>
        /// List of resolutions, each a width and height pair in a Vector2Int.
        /// </summary>
        public List<Vector2Int>  TargetResolutions;

        [Header("焚き火の特性付与のパラメータ")]
        public List<DIFF.Singular> BornFierSingulars;

        [Header("焚き火のアクション数を増やせる機能の解放条件")]
        public CUT.ECUTID BORNFIER_COST_CUT;

        /// <summary>
        /// Header: lets the growth screen (restScreen) open from the menu during a solo dungeon. On
        /// by default.
        /// </summary>
        [Header("ソロのダンジョン中のMenu画面にて成長画面(restScreen)をOpen可能にするフラグ")]
        public bool DungeonMenuRestOpenFlg = true;

        /// <summary>
        /// Header: camera pan during battle.
        /// </summary>
        [Header("バトル中のカメラPAN機能")]
        public bool BattleCameraFlg;

        /// <summary>
        /// Header: draw every turn. Off by default.
        /// </summary>
        [Header("毎ターンドロー")] 
        public bool DrawEveryTurn = false;

        /// <summary>
        /// Which resource a card reload costs; defaults to HP. The amount comes from ReloadMpCost
        /// or ReloadHpCost.
        /// </summary>
        [Header("バトル中のカードリロードのHpコスト")] 
        public ERELAODCOST eRELAODCOST = ERELAODCOST.HP;

        /// <summary>
        /// MP reload cost; the default of 1 is a whole number of points.
        /// </summary>
        [Header("バトル中のカードリロードのMPコスト")] 
        public int ReloadMpCost = 1;

        /// <summary>
        /// HP reload cost, a float with a default of 0.1.
        /// </summary>
        [Header("バトル中のカードリロードのHpコスト")] 
        public float ReloadHpCost = 0.1F;

        /// <summary>
        /// Header: block decay rate in battle, rounded up. The Range attribute limits the Inspector
        /// slider to 0 to 1; values set from code are not clamped.
        /// </summary>
        [Header("戦闘中のBlock 減衰率(切り上げで計算)")] 
        [Range(0.0F, 1.0F)]
        public float BlockAttenuation;

        /// <summary>
        /// Header: how many times lantern cost can be converted into actions on the bonfire screen.
        /// Default 1.
        /// </summary>
        [Header("焚き火画面でランタンコストをアクション回数に変換できる回数")]
        public int   BonfireLantanConvNum = 1;

        /// <summary>
        /// Header: cut-in presentation. Each entry pairs a timing with cut-in text.
        /// </summary>
        [Header("カットイン演出")]
        public List<CutinPrm> CutinPrms;

        /// <summary>
        /// Header: critical power multiplier. At 1.5, a base of 20 becomes 30.
        /// </summary>
        [Header("クリティカル威力倍率")]
        public float CriticalDamageMultiplier = 1.5F;

        /// <summary>
        /// Header: automatic reload. On by default.
        /// </summary>
        [Header("自動リロード")] 
        public bool AUTOReload = true;

        /// <summary>
        /// Header: timer that blocks repeated taps on every screen change. Default 1.0.
        /// </summary>
        [Header("全ての画面切り替え時の連続タップを抑止するタイマー")] 
        public float ScreenChangeWait = 1.0F;

        /// <summary>
        /// Header: maximum number of skills gained from events. Default 5.
        /// </summary>
        [Header("イベントスキル取得数上限")] 
        public int Event_SKILL_MAX = 5;
        
    }

    [System.Serializable]
    public class CutinPrm
    {
        /// <summary>
        /// The timing at which the paired cut-in text appears.
        /// </summary>
        public ECUTINTEXTTIMING eCUTINTEXTTIMING;
        public CUT.CutInText    cutInText;
    }

    [System.Serializable]
    public class OptionButtonPrm
    {
        /// <summary>
        /// Header: screens that show the option button.
        /// </summary>
        [Header("オプションボタンを表示する画面リスト")]
        public List<COMDATA.ESCREEN> SHOWOPTIONs;

        /// <summary>
        /// Header: offset of the option button's console icon, default (-100, 0, 0).
        /// </summary>
        [Header("オプションボタンコンソールアイコンのオフセット")] 
        public Vector3 IconOffset = new Vector3(-100, 0, 0);
        
        [Header("オプションボタンコンソールアイコンのオフセット")] 
        public List<COMDATA.ESCREEN> InactiveScreens = new List<COMDATA.ESCREEN>();
    }

    [System.Serializable]
    public class ErrorCode
    {
        /// <summary>
        /// Strings for shop table errors.
        /// </summary>
        public string Error_SHOP_Table_object_Empty;
        public string Error_SHOP_Table_object_Empty2;
        public string Error_SHOP_Table_object_Empty3;
        public string Error_SHOP_Table_object_Empty4;
    }

    [System.Serializable]
    public class TextMassage
    {
        /// <summary>
        /// Text lookup lists, one per enum family. Each element pairs an enum value with a string,
        /// and some with an icon too.
        /// </summary>
        public List<TEXTINDEX_EVALUTYPE> TEXTINDEX_EVALUTYPEs;
        public List<TEXTINDEX_MAGIC_SUB_KIND> TEXTINDEX_MAGIC_SUB_KINDs;
        public List<TEXTINDEX_MAGICTYPE> TEXTINDEX_MAGICTYPEs;
        public List<TEXTINDEX_ELEMENT> TEXTINDEX_ELEMENTs;
        public List<TEXTINDEX_ECRUSH> TEXTINDEX_ECRUSHes;
        public List<TEXTINDEX_ASSISTPROB> TEXTINDEX_ASSISTPROBs;
        public List<TEXTINDEX_ABILITY_CATEGORY> TEXTINDEX_ABILITY_CATEGORYs;
        public List<TEXTINDEX_ABILITY_TYPE> TEXTINDEX_ABILITY_TYPEs;
        public List<TEXTINDEX_AMULET_TYPE> TEXTINDEX_AMULET_TYPEs;
    }

    [System.Serializable]
    public class TEXTINDEX_ABILITY_CATEGORY
    {
        /// <summary>
        /// A category and its display string.
        /// </summary>
        public EABILITYCATEGORY eABILITYCATEGORY;
        public string           STR;
    }

    [System.Serializable]
    public class TEXTINDEX_ABILITY_TYPE
    {
        /// <summary>
        /// An ability type with its icon and string.
        /// </summary>
        public EABILITYTYPE eABILITYTYPE;
        public Sprite       ICON;
        public string       STR;
    }
    [System.Serializable]
    public class TEXTINDEX_AMULET_CATEGORY
    {
        /// <summary>
        /// An amulet category and its string.
        /// </summary>
        public AMULET.EAMULETCATEGORY eAMULETCATEGORY;
        public string           STR;
    }

    [System.Serializable]
    public class TEXTINDEX_AMULET_TYPE
    {
        /// <summary>
        /// An amulet type with its icon and string.
        /// </summary>
        public AMULET.EAMULETYTYPE eAMULETTYTYPE;
        public Sprite       ICON;
        public string       STR;
    }

    [System.Serializable]
    public class TEXTINDEX_EVALUTYPE
    {
        /// <summary>
        /// A value type and its string.
        /// </summary>
        public COMDATA.EVALUTYPE eVALUTYPE;
        public string STR;
    }

    [System.Serializable]
    public class TEXTINDEX_MAGIC_SUB_KIND
    {
        /// <summary>
        /// A magic sub-kind and its string.
        /// </summary>
        public MAGIC.EMAGIC_SUB_KIND eMAGIC_SUB_KIND;
        public string STR;
    }


}
