/*
 * Turns a data record describing one amulet into the look of a single UI icon: which sprites its
 * child images show, their colors, their canvas sorting orders and what is visible. Awake finds
 * the object named "GameManager" and caches its system colors and save data, so Init and every
 * view method need Awake to have run first. Init chooses sprites from the amulet's first value
 * entry and sets a magic flag, then applies the read or unread look. OpendView and EarnedView read
 * that flag. The other public methods switch between locked, opened, closed, earned and cover
 * looks, shift sorting orders or attach a clip target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AMURETICON
{
    /// <summary>
    /// Data record handed to Init. Init and the view methods read it, and the view methods write
    /// Status back into it.
    /// </summary>
    public class AmuletIconViewData
    {
        public int No;
        public AMULET.Amulet AmuletData;
        public EABILITYICONSTATUS Status;
        public RestManager.EVIEW_MODE eVIEW_MODE;
        public UnityEngine.Events.UnityEvent OnMouseEvent;
        /// <summary>
        /// -1 leaves the child canvases' sorting orders as they are. Any other value becomes the
        /// base for the layered orders that Init sets.
        /// </summary>
        public int SortingOrder = -1;
        /// <summary>
        /// Read only by EarnedView: true gives the earned tint, false gives the opened tint.
        /// </summary>
        public bool Active = true;
        public string Desc;
        public UnityEngine.Events.UnityAction TouchEvent_Lib;
        public COMDATA.ELIBREAD eLIBREAD;
        /// <summary>
        /// Sent to the library manager when the icon is selected, if TouchEvent_Lib is set.
        /// </summary>
        public int Column;
        public int amount;
        /// <summary>
        /// When false, Init turns off overrideSorting on the main icon and both magic frame
        /// canvases, so they follow the parent canvas order.
        /// </summary>
        public bool sorting = true;
    }

    public class AmuletIconManager : MonoBehaviour
    {
        private GameManager _gameManager;
        private SYS.SystemVariableMaster _systemMaster;
        private SaveData _saveData;
        /// <summary>
        /// EarnedView destroys this and _preActiveFx.
        /// </summary>
        private GameObject _activeFx;
        private GameObject _preActiveFx;

        [SerializeField]
        private GameObject _imageShadow;
        [SerializeField]
        private GameObject _imageAbilityIcon;
        [SerializeField]
        private GameObject _imageAmuletEmptyIcon;
        [SerializeField]
        private GameObject _imageLock;
        [SerializeField]
        private GameObject _imageLacrima;
        [SerializeField]
        private GameObject _textCost;
        [SerializeField]
        private GameObject _imageBase;
        [SerializeField]
        private GameObject _imageStar;
        [SerializeField]
        private GameObject _textEquip;
        [SerializeField]
        private GameObject _openFxPrefab;
        [SerializeField]
        private GameObject _earndFxPrefab;
        [SerializeField]
        private GameObject _activeFxPrefab;
        [SerializeField]
        private GameObject _preActiveFxPrefab;
        [SerializeField]
        private GameObject _circleProgress;
        [SerializeField]
        private GameObject _starFxPrefab;

        [SerializeField]
        private GameObject _imageAmuletIcon_Sub;
        [SerializeField]
        private GameObject _imageMagi;
        [SerializeField]
        private GameObject _imageMagiBack;

        [SerializeField]
        private Sprite _imageMagiLost;
        [SerializeField]
        private Sprite _imageMagiBackLost;
        [SerializeField]
        private Sprite _imageMagiNormal;
        [SerializeField]
        private Sprite _imageMagiBackNormal;

        /// <summary>
        /// Set by Init when a magic sprite and frame are shown. OpendView and EarnedView then tint
        /// the main and sub images with the magic color.
        /// </summary>
        private bool _flgMagi = false;

        public AmuletIconViewData AmuletIconView { get; set; }

        /// <summary>
        /// GameObject.Find depends on the scene object's exact name; if it is absent, the
        /// GetComponent call throws. The empty placeholder starts hidden, and only CanselInit shows
        /// it again.
        /// </summary>
        private void Awake()
        {
            var gameManager_go = GameObject.Find("GameManager");
            _gameManager = gameManager_go.GetComponent<GameManager>();
            _systemMaster = _gameManager.systemVariableMaster;
            _saveData = _gameManager.GetSaveData();
            _imageAmuletEmptyIcon.SetActive(false);
        }

        /// <summary>
        /// A null record hides the icon through the root CanvasGroup, with alpha 0 and no raycasts
        /// or interaction, then returns early with AmuletIconView left null. Otherwise the steps
        /// run in order: show, clip, touch handler, base sprite, magic overrides, sorting, read
        /// state.
        /// </summary>
        public void Init(AmuletIconViewData amuletIcon, GameObject MaskView = null)
        {
            AmuletIconView = amuletIcon;
            if (amuletIcon == null)
            {
                GetCanvasGroup().alpha = 0;
                GetCanvasGroup().blocksRaycasts = false;
                GetCanvasGroup().interactable = false;
                return;
            }
            GetCanvasGroup().alpha = 1;
            GetCanvasGroup().blocksRaycasts = true;
            GetCanvasGroup().interactable = true;

            if (MaskView != null)
            {
                SetClipRectToTarget(MaskView);
            }
            // The library touch handler replaces every select listener. A second listener then
            // reports the column.
            if (amuletIcon.TouchEvent_Lib != null)
            {
                GetCustomButton().RemoveAllAndAddListenerOnSelect(AmuletIconView.TouchEvent_Lib);
                // The lambda reads AmuletIconView.Column when the icon is selected, not now, so a
                // later Init on the same component changes the column reported.
                GetCustomButton().AddListenerOnSelect(() => { SingletonMonoBehaviour<LIB.LibraryManager>.Ins.SetColum(AmuletIconView.Column); });
            }
            // With an ICON, that sprite is the main image and the sub image is hidden. Without
            // one, both are hidden so the magic branches below can fill them. If AmuletData is
            // null, these images keep whatever state they had before.
            if (AmuletIconView.AmuletData != null)
            {
                if (AmuletIconView.AmuletData.ICON != null)
                {
                    _imageAbilityIcon.GetComponent<Image>().sprite = AmuletIconView.AmuletData.ICON;
                    _imageAbilityIcon.SetActive(true);
                    _imageAmuletIcon_Sub.SetActive(false);
                }
                else
                {
                    _imageAmuletIcon_Sub.SetActive(false);
                    _imageAbilityIcon.SetActive(false);
                }
            }
            // Resets the magic flag and frames on every Init, so a reused icon does not keep the
            // previous amulet's magic look.
            _flgMagi = false;
            _imageMagi.SetActive(false);
            _imageMagiBack.SetActive(false);

            // Only the first entry of AMULETVALUES decides the magic look. MAGIC_HOLDER passes
            // this check but then draws nothing.
            if (amuletIcon.AmuletData != null && amuletIcon.AmuletData.AMULETVALUES.Count > 0)
            {
                if (amuletIcon.AmuletData.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.MAGIC_HOLDER || amuletIcon.AmuletData.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.MAGIC_CHANGE)
                {
                    if (amuletIcon.AmuletData.ICON == null)
                    {
                        MAGIC.Magic mag;
                        switch (amuletIcon.AmuletData.AMULETVALUES[0].eAMULETYTYPE)
                        {
                            case AMULET.EAMULETYTYPE.MAGIC_HOLDER:
                                break;
                            case AMULET.EAMULETYTYPE.MAGIC_CHANGE:
                                // Expects ChangeMagic to match an ID in the magic master. Find
                                // returns null for no match, and the next line reads from the
                                // result.
                                mag = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == AmuletIconView.AmuletData.AMULETVALUES[0].MagicChange.ChangeMagic);
                                _flgMagi = true;
                                _imageAbilityIcon.GetComponent<Image>().sprite = mag.SPRITE_ICONA;
                                _imageAbilityIcon.SetActive(true);
                                // Init sets this 0.9 scale only here. No other branch of Init
                                // changes it back.
                                _imageAbilityIcon.GetComponent<RectTransform>().localScale = new Vector3(0.9f, 0.9f);
                                // The sub image appears only when the magic has a second sprite.
                                if (mag.SPRITE_ICONB != null)
                                {
                                    _imageAmuletIcon_Sub.GetComponent<RectTransform>().localScale = new Vector3(0.9f, 0.9f);
                                    _imageAmuletIcon_Sub.GetComponent<Image>().sprite = mag.SPRITE_ICONB;
                                    _imageAmuletIcon_Sub.SetActive(true);
                                }
                                _imageMagi.GetComponent<Image>().sprite = _imageMagiNormal;
                                _imageMagiBack.GetComponent<Image>().sprite = _imageMagiBackNormal;
                                _imageMagi.SetActive(true);
                                _imageMagiBack.SetActive(true);
                                break;
                        }
                    }
                }
            }

            // Layers the children above the base order. For example, SortingOrder 10 gives the
            // back frame 10, the main icon 11, the sub image 12 and the front frame 13.
            if (AmuletIconView.SortingOrder != -1)
            {
                GetCanvasGroup(_imageMagi).sortingOrder = AmuletIconView.SortingOrder + 3;
                GetCanvasGroup(_imageAmuletIcon_Sub).sortingOrder = AmuletIconView.SortingOrder + 2;
                GetCanvasGroup(_imageAbilityIcon).sortingOrder = AmuletIconView.SortingOrder + 1;
                GetCanvasGroup(_imageMagiBack).sortingOrder = AmuletIconView.SortingOrder;
            }

            // For a SKILL_ADD amulet with LOSTFLG set and no ICON, the icon is resolved in two
            // steps: the ability's ENHANCE_MAGICID, then that magic's first sprite. It is drawn
            // inside the lost-style frames. Both lookups expect a match.
            if (amuletIcon.AmuletData != null && amuletIcon.AmuletData.AMULETVALUES.Count > 0 && amuletIcon.AmuletData.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.SKILL_ADD && amuletIcon.AmuletData.LOSTFLG)
            {
                if (AmuletIconView.AmuletData.ICON == null)
                {
                    _flgMagi = true;
                    _imageAbilityIcon.SetActive(true);
                    var id = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(a => a.ID == amuletIcon.AmuletData.AMULETVALUES[0].ADD_SKILL).ENHANCE_MAGICID;
                    var sp = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == id).SPRITE_ICONA;
                    _imageAbilityIcon.GetComponent<Image>().sprite = sp;
                    _imageMagi.GetComponent<Image>().sprite = _imageMagiLost;
                    _imageMagiBack.GetComponent<Image>().sprite = _imageMagiBackLost;
                    _imageMagi.SetActive(true);
                    _imageMagiBack.SetActive(true);
                }
            }
            // Runs after the branches above and does not check ICON, so an EX card's first listed
            // magic replaces any sprite chosen earlier. It needs eX_MAGIC_LIST to have at least
            // one entry.
            if (amuletIcon.AmuletData != null && amuletIcon.AmuletData.AMULETVALUES.Count > 0 && amuletIcon.AmuletData.AMULETVALUES[0].EXCard == true)
            {
                _flgMagi = true;
                _imageAbilityIcon.SetActive(true);
                MAGIC.EMAGICID mid = amuletIcon.AmuletData.AMULETVALUES[0].eX_MAGIC_LIST[0];
                _imageAbilityIcon.GetComponent<Image>().sprite = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == mid).SPRITE_ICONA;
                _imageMagi.GetComponent<Image>().sprite = _imageMagiLost;
                _imageMagiBack.GetComponent<Image>().sprite = _imageMagiBackLost;
                _imageMagi.SetActive(true);
                _imageMagiBack.SetActive(true);
            }

            // Runs last because OpendView reads _flgMagi, which the branches above set. Values
            // other than READ and NO_READ leave the colors unchanged.
            switch (AmuletIconView.eLIBREAD)
            {
                case COMDATA.ELIBREAD.READ:
                    OpendView();
                    break;
                case COMDATA.ELIBREAD.NO_READ:
                    LockedView();
                    break;
            }
            if (!AmuletIconView.sorting)
            {
                // The sub image is not included here.
                _imageAbilityIcon.GetComponent<Canvas>().overrideSorting = false;
                _imageMagi.GetComponent<Canvas>().overrideSorting = false;
                _imageMagiBack.GetComponent<Canvas>().overrideSorting = false;
            }
        }

        /// <summary>
        /// Returns the child's Canvas, which holds that image's sorting order.
        /// </summary>
        private Canvas GetCanvasGroup(GameObject obj)
        {
            return obj.GetComponent<Canvas>();
        }


        /// <summary>
        /// Switches the icon to the empty placeholder and hides shadow, base and main icon. The
        /// root CanvasGroup is not touched, so visibility depends on the last Init.
        /// </summary>
        public void CanselInit(AmuletIconViewData amuletIcon)
        {
            AmuletIconView = amuletIcon;
            _imageShadow.SetActive(false);
            _imageBase.SetActive(false);
            _imageAbilityIcon.SetActive(false);
            _imageAmuletEmptyIcon.SetActive(true);
        }


        public void HideBase()
        {
            _imageBase.SetActive(false);
        }
        public void DrawLine(ABILITY.EABILITYICONWAY eABILITYICONWAY)
        {
            return;
        }

        /// <summary>
        /// Tints the main icon and both frames with the locked color; the sub image is not tinted.
        /// Star, cost and lacrima are hidden, and the base is shown in the locked base color.
        /// </summary>
        public void LockedView()
        {
            AmuletIconView.Status = EABILITYICONSTATUS.LOCKED;
            _imageAbilityIcon.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityLocked;
            _imageMagi.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityLocked;
            _imageMagiBack.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityLocked;
            _imageAbilityIcon.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityLocked;
            _imageMagi.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityLocked;
            _imageStar.SetActive(false);
            _textCost.SetActive(false);
            _imageLacrima.SetActive(false);
            _imageBase.SetActive(true);
            _imageBase.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityBaseLocked;
        }

        /// <summary>
        /// Spawns the open effect under the main icon at its local origin and plays it. The
        /// prefab's root must carry a ParticleSystem. The instance is not kept, so nothing in this
        /// class destroys it.
        /// </summary>
        public void OpendFX()
        {
            GameObject fx = Instantiate(_openFxPrefab);
            fx.transform.SetParent(_imageAbilityIcon.transform);
            fx.transform.localPosition = Vector3.zero;
            fx.GetComponent<ParticleSystem>().Play();
        }

        /// <summary>
        /// Uses the earned tint. For magic icons, the main and sub images are then retinted with
        /// the magic color and both frames get the earned tint.
        /// </summary>
        public void OpendView()
        {
            AmuletIconView.Status = EABILITYICONSTATUS.OPEND;
            _imageAbilityIcon.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;
            _textCost.SetActive(false);
            _imageLacrima.SetActive(false);
            _imageBase.SetActive(true);
            _imageStar.SetActive(false);
            _imageBase.SetActive(true);
            _imageBase.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAmuletBaseColor;
            if (_flgMagi == true)
            {
                _imageMagi.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;
                _imageMagiBack.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;
                _imageAbilityIcon.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemMgaiColor;
                _imageAmuletIcon_Sub.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemMgaiColor;
            }
        }

        /// <summary>
        /// Uses the disabled color for every image except the front magic frame, which has its own
        /// disabled color.
        /// </summary>
        public void ClosedView()
        {
            AmuletIconView.Status = EABILITYICONSTATUS.CLOSED;
            _imageAbilityIcon.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemColorDisable;
            _imageMagi.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemMgaiColorDisable;
            _imageMagiBack.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemColorDisable;

            _imageAmuletIcon_Sub.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemColorDisable;
            _textCost.SetActive(false);
            _imageLacrima.SetActive(false);
            _imageBase.SetActive(true);
            _imageStar.SetActive(false);
            _imageBase.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemColorDisable;
        }

        public void EarnedFX()
        {
        }

        /// <summary>
        /// The star parameter sets the star's visibility. Active picks the base tint, and magic
        /// icons then override it with the magic color. The reward parameter sets fixed orders 54,
        /// 55 and 56 and hides the base. The method ends by removing the active effects and
        /// re-enabling raycasts on the root Image.
        /// </summary>
        public void EarnedView(bool effect = true, bool star = false, bool reward = false)
        {
            _imageStar.SetActive(star);
            AmuletIconView.Status = EABILITYICONSTATUS.EARNED;
            if (AmuletIconView.Active == true)
            {
                _imageAbilityIcon.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;
            }
            else
            {
                _imageAbilityIcon.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityOpend;
            }
            _imageLock.SetActive(false);
            _imageLacrima.SetActive(false);
            _textCost.SetActive(false);
            _imageBase.SetActive(true);
            _imageBase.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAmuletBaseColor;

            if (_flgMagi == true)
            {
                _imageAbilityIcon.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemMgaiColor;
                _imageAmuletIcon_Sub.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemMgaiColor;
            }

            if (reward == true)
            {
                _imageMagiBack.GetComponent<Canvas>().sortingOrder = 54;
                _imageAbilityIcon.GetComponent<Canvas>().sortingOrder = 55;
                _imageMagi.GetComponent<Canvas>().sortingOrder = 56;
                _imageBase.SetActive(false);
            }

            Destroy(_preActiveFx);
            Destroy(_activeFx);
            gameObject.GetComponent<Image>().raycastTarget = true;
        }

        /// <summary>
        /// Fixed orders with the same layering as Init: back frame below main icon below front
        /// frame.
        /// </summary>
        public void SetRestSorting()
        {
            _imageMagiBack.GetComponent<Canvas>().sortingOrder = 84;
            _imageAbilityIcon.GetComponent<Canvas>().sortingOrder = 85;
            _imageMagi.GetComponent<Canvas>().sortingOrder = 86;
        }

        /// <summary>
        /// Recolors the cost text only; its visibility is not changed.
        /// </summary>
        public void SetShortage()
        {
            _textCost.GetComponent<TMPro.TextMeshProUGUI>().color = _systemMaster.SystemColor.SystemColorCostShortage;
        }

        /// <summary>
        /// With sp, the equip text also takes the selected color. ClearStar does not restore that
        /// color.
        /// </summary>
        public void SetStar(bool sp = false)
        {
            _imageStar.SetActive(true);
            if (sp == true)
            {
                _textEquip.GetComponent<TMPro.TextMeshProUGUI>().color = _systemMaster.SystemColor.SystemColorCharaStatus_Selected;
            }
        }

        public void ClearStar()
        {
            _imageStar.SetActive(false);
        }

        /// <summary>
        /// Shows the main icon in the earned tint with shadow, lock, cost, star and lacrima hidden.
        /// The base stays active but uses the system's zero-alpha color. Unlike the other view
        /// methods, Status is not changed.
        /// </summary>
        public void SetCoverView()
        {
            _imageAbilityIcon.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;
            _imageLock.SetActive(false);
            _imageLacrima.SetActive(false);
            _imageShadow.SetActive(false);
            _textCost.SetActive(false);
            _imageStar.SetActive(false);
            _imageBase.SetActive(true);
            _imageBase.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAlphaZero;
        }

        /// <summary>
        /// A relative shift, so calls must alternate. For example, 13 goes to -37 with true and
        /// back to 13 with false, but two trues in a row give -87.
        /// </summary>
        public void SetNaviMode(bool flg)
        {
            if (flg == true)
            {
                GetCanvasGroup(_imageMagi).sortingOrder -= 50;
            }
            else
            {
                GetCanvasGroup(_imageMagi).sortingOrder += 50;
            }

        }

        private ClipRectToTarget GetClipRectToTarget(GameObject obj)
        {
            // The null-conditional yields null for a null object instead of throwing.
            return obj?.GetComponent<ClipRectToTarget>();
        }

        /// <summary>ターゲットとなるオブジェクトのRectTransformを取得する</summary>
        private RectTransform GetRectTransform(GameObject obj)
        {
            return obj?.GetComponent<RectTransform>();
        }

        /// <summary>
        /// マスク用コンポーネントにターゲットを設定する
        /// </summary>
        public void SetClipRectToTarget(GameObject targetObj)
        {
            // Clips the main icon and both magic frames to the target's RectTransform; the sub
            // image is not clipped. Each of the three children needs a ClipRectToTarget component.
            GetClipRectToTarget(_imageAbilityIcon).target = GetRectTransform(targetObj);
            GetClipRectToTarget(_imageMagi).target        = GetRectTransform(targetObj);
            GetClipRectToTarget(_imageMagiBack).target    = GetRectTransform(targetObj);
        }


        /// <summary>
        /// Root CanvasGroup, which Init uses to show or hide the whole icon.
        /// </summary>
        CanvasGroup GetCanvasGroup()
        {
            return GetComponent<CanvasGroup>();
        }

        CustomButton GetCustomButton()
        {
            return GetComponent<CustomButton>();
        }

        /// <summary>
        /// When OnMouseEvent is set, this only selects the Button on this object; the event itself
        /// is not invoked here. Unity calls OnMouseOver on every frame the pointer stays over the
        /// collider.
        /// </summary>
        private void OnMouseOver()
        {
            if (AmuletIconView.OnMouseEvent != null)
            {
                gameObject.GetComponent<Button>().Select();
            }
            Debug.Log("OnMouseOver");
        }
        private void OnMouseExit()
        {
            // Exit also selects the button, the same as hovering.
            if (AmuletIconView.OnMouseEvent != null)
            {
                gameObject.GetComponent<Button>().Select();
            }
            Debug.Log("OnMouseExit");
        }

        /// <summary>
        /// Affects only the main icon's canvas, while sorting = false in Init also covers both
        /// magic frames.
        /// </summary>
        public void SetSortingOveride(bool flg)
        {
            _imageAbilityIcon.GetComponent<Canvas>().overrideSorting = flg;
        }
    }
}
