/*
 * Renders one ability icon in the UI from an AbilityIconViewData and switches it between visual
 * states. Awake caches the GameManager, its system colour master and the save data, and the later
 * methods need them. Init then fills the layered sprites from the ability and the magic master and
 * works out the displayed cost. It colours the cost against the player's LIFE lacrima, registers
 * the destroy callback, optionally clips the layers to a mask, and applies the library state.
 * Callers then use the LockedView, OpendView and EarnedView methods, which rewrite
 * AbiViewData.Status and tint every sprite layer together. FadeAndDestoroy ends the icon, and the
 * callback fires once it is destroyed.
 */
using ABILITY;
using COMDATA;
using DG.Tweening;
using static RestManager;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LA;
using MAGIC;
using CHAR;
using Coffee.UIExtensions;
using SYS;
using CALBETEC.UI;

namespace ABILITYICON
{
    /// <summary>
    /// Every state view recolours the same five sprite layers (icon, main, sub A, sub B, base), so
    /// a layer added to the prefab needs to be added to each view to stay in step.
    /// </summary>
    public class AbilityIconManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake by finding a scene object named "GameManager", so that object must exist
        /// before an icon is instantiated; the view methods read their tint colours through it.
        /// </summary>
        private GameManager _gameManager = null;
        /// <summary>
        /// Supplies the cost text colours used by Init and SetShortage.
        /// </summary>
        private SystemVariableMaster _systemMaster = null;
        /// <summary>
        /// Read in Init to get the player's LIFE lacrima count for the affordability check.
        /// </summary>
        private SaveData _saveData = null;

        //====================================
        // 表示データ
        //====================================
        public AbilityIconViewData AbiViewData;
        /// <summary>
        /// Init, EarnedView and LibEarnedView destroy these two effect instances so a redrawn or
        /// earned icon keeps no leftover effect.
        /// </summary>
        private GameObject _activeFx;
        private GameObject _preActiveFx;
        //====================================

        [SerializeField] private GameObject _imageShadow;
        /// <summary>
        /// Stacked sprite layers: Init gives each its sprite or hides it when the ability has none,
        /// and the state views tint them all with one colour.
        /// </summary>
        [SerializeField] private GameObject _imageAbilityIcon;
        [SerializeField] private GameObject _imageAbilityIcon_Main;
        [SerializeField] private GameObject _imageAbilityIcon_A;
        [SerializeField] private GameObject _imageAbilityIcon_B;
        [SerializeField] private GameObject _imageAbilityIconBase;

        /// <summary>
        /// Overlay shown only by the locked views; Reset, OpendView, EarnedView and LibEarnedView
        /// hide it.
        /// </summary>
        [SerializeField] private GameObject _imageAbilityClosed;
        [SerializeField] private GameObject _imageLock;
        [SerializeField] private GameObject _imageLacrima;
        /// <summary>
        /// Shows the cost worked out in Init; only OpendView can show it again after a state view
        /// has hidden it.
        /// </summary>
        [SerializeField] private GameObject _textCost;
        [SerializeField] private GameObject _imageBase;

        /// <summary>
        /// One-shot particle prefabs; the open and earned effects are parented to the base layer
        /// and played once.
        /// </summary>
        [SerializeField] private GameObject _openFxPrefab;
        [SerializeField] private GameObject _earndFxPrefab;
        [SerializeField] private GameObject _activeFxPrefab;
        [SerializeField] private GameObject _preActiveFxPrefab;
        [SerializeField] private GameObject _circleProgress;

        /// <summary>
        /// Parented to the main icon layer rather than the base when played by AciteveFX.
        /// </summary>
        [SerializeField] private GameObject _activateFxPrefab;
        /// <summary>
        /// Its Button and ButtonIndicatorHoldController are handed to callers through GetGetButton
        /// and GetAbiIndicatorHold.
        /// </summary>
        [SerializeField] private GameObject _buttonGet;

        /// <summary>
        /// Exposed as an Image through GetProgressImage so callers can update it.
        /// </summary>
        [SerializeField] private GameObject _imageHold;

        /// <summary>
        /// Badge pair: Reset hides the badge and Init shows it with localised text when NewFlg is
        /// set.
        /// </summary>
        [SerializeField] private GameObject _imageNew;
        [SerializeField] private GameObject _textNew;

        /// <summary>
        /// Each Init with a non-null UA adds that callback again, and listeners are cleared only in
        /// OnDestroy, so re-initialising an icon with the same UA makes it fire more than once.
        /// </summary>
        UnityEvent DestroyEvent = new UnityEvent();

        /// <summary>
        /// Unity runs Awake before Init can be called on a new instance, so _gameManager and
        /// _saveData are ready when Init and the views use them.
        /// </summary>
        private void Awake()
        {
            _gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            _systemMaster = _gameManager.systemVariableMaster;
            _saveData = _gameManager.GetSaveData();

            // Starts the new icon with the closed overlay and New badge hidden.
            Reset();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Reset() {
            // Reset clears only the closed overlay and the New badge; layer colours, cost
            // visibility and other overlays keep whatever the last view set until a view method
            // runs again.
            _imageAbilityClosed.SetActive(false);

            _imageNew.SetActive(false);
        }

        /// <summary>
        /// Looks the component up on each call rather than caching it.
        /// </summary>
        public Image GetProgressImage()
        {

            return _imageHold.GetComponent<Image>();
        }
        public UnityEngine.UI.Button GetGetButton()
        {

            return _buttonGet.GetComponent<Button>();
        }

        /// <summary>
        /// Uses the same object as GetGetButton, so both controls belong to one button.
        /// </summary>
        public ButtonIndicatorHoldController GetAbiIndicatorHold()
        {
            return _buttonGet.GetComponent<ButtonIndicatorHoldController>();
        }

        /// <summary>
        /// These helpers call GetComponent every time, so the CanvasGroup and CustomButton must sit
        /// on the icon's own GameObject.
        /// </summary>
        private CanvasGroup GetCanvasGroup()
        {
            return GetComponent<CanvasGroup>();
        }
        private CustomButton GetCustomButton()
        {
            return GetComponent<CustomButton>();
        }

        /// <summary>
        /// 初期描画を行う
        /// </summary>
        public void Init(AbilityIconViewData abiviewdata, GameObject MaskView=null)
        {
            // The data is stored before the null check, so after Init(null) AbiViewData is null
            // and any later state-view call on this icon would dereference it.
            AbiViewData = abiviewdata;
            //初期化
            Reset();
            // Removes effects left by a previous Init so a re-initialised icon starts without
            // them.
            Destroy(_preActiveFx);
            Destroy(_activeFx);

            //自分のソート順を変更
            if (abiviewdata != null)
            {
                // A SortingOrder of -1 leaves the Canvas order untouched; any other value puts
                // this icon one above it, e.g. 5 gives sortingOrder 6.
                if (abiviewdata.SortingOrder != -1)
                {
                    this.gameObject.GetComponent<Canvas>().sortingOrder=abiviewdata.SortingOrder+1;
                }
            }

            // With no data, the icon is made invisible and non-interactive through its CanvasGroup
            // instead of being destroyed, so a later Init with data can reuse it.
            if (AbiViewData == null)
            {
                GetCanvasGroup().alpha = 0;
                GetCanvasGroup().blocksRaycasts=false;
                GetCanvasGroup().interactable = false;

                return;
            }

            // Restores visibility and input in case an earlier Init with null data hid the icon.
            GetCanvasGroup().alpha = 1;
            GetCanvasGroup().blocksRaycasts = true;
            GetCanvasGroup().interactable = true;

            // Reset has already hidden the badge, so it only reappears when this data asks for it.
            if (abiviewdata.NewFlg)
            {
                _imageNew.SetActive(true);
                _textNew.GetComponent<TextMeshProUGUI>().text =SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NEW); // 多言語化 new
            }

            // With TouchEvent_Lib set, the select listeners are replaced with that event and then
            // joined by a second one that passes this icon's Column to LibraryManager.SetColum.
            if (abiviewdata.TouchEvent_Lib != null)
            {
                GetCustomButton().RemoveAllAndAddListenerOnSelect(abiviewdata.TouchEvent_Lib);
                GetCustomButton().AddListenerOnSelect(() =>
                {
                    LIB.LibraryManager.Ins.SetColum(abiviewdata.Column);
                });

            }

            // Without AbilityData, the sprites and cost text are left as they were and only the
            // callback, clipping and library view below are applied.
            if (AbiViewData.AbilityData != null)
            {
                // When the main ICON exists, each of the five layers is shown with its sprite or
                // hidden when that sprite is null.
                if (AbiViewData.AbilityData.ICON != null)
                {
                    //アイコン
                    if (AbiViewData.AbilityData.ICON == null)
                        _imageAbilityIcon.SetActive(false);
                    else
                    {
                        _imageAbilityIcon.SetActive(true);
                        _imageAbilityIcon.GetComponent<Image>().sprite = AbiViewData.AbilityData.ICON;
                    }
                    if (AbiViewData.AbilityData.ICON_MAIN == null)
                        _imageAbilityIcon_Main.SetActive(false);
                    else
                    {
                        _imageAbilityIcon_Main.SetActive(true);
                        _imageAbilityIcon_Main.GetComponent<Image>().sprite = AbiViewData.AbilityData.ICON_MAIN;
                    }

                    if (AbiViewData.AbilityData.ICON_SUB_A == null)
                        _imageAbilityIcon_A.SetActive(false);
                    else
                    {
                        _imageAbilityIcon_A.SetActive(true);
                        _imageAbilityIcon_A.GetComponent<Image>().sprite = AbiViewData.AbilityData.ICON_SUB_A;
                    }

                    if (AbiViewData.AbilityData.ICON_SUB_B == null)
                        _imageAbilityIcon_B.SetActive(false);
                    else
                    {
                        _imageAbilityIcon_B.SetActive(true);
                        _imageAbilityIcon_B.GetComponent<Image>().sprite = AbiViewData.AbilityData.ICON_SUB_B;
                    }

                    if (AbiViewData.AbilityData.ICON_BASE == null)
                        _imageAbilityIconBase.SetActive(false);
                    else
                    {
                        _imageAbilityIconBase.SetActive(true);
                        _imageAbilityIconBase.GetComponent<Image>().sprite = AbiViewData.AbilityData.ICON_BASE;
                    }

                    //黒魔法強化
                    if(AbiViewData.AbilityData.eVALUTYPE == EABILITYTYPE.MAGIC_ENHANCE)
                    {

                    }    

                }
                else
                {
                    //存在しなければ…
                    _imageAbilityIcon.SetActive(false);

                    // Without ICON, the main layer is hidden only when a base sprite exists, and
                    // both sub layers are hidden; the enhance and combo branches below can turn
                    // layers back on.
                    if (AbiViewData.AbilityData.ICON_BASE == null)
                        _imageAbilityIconBase.SetActive(false);
                    else
                    {
                        _imageAbilityIcon_Main.SetActive(false);
                        _imageAbilityIconBase.SetActive(true);
                        _imageAbilityIconBase.GetComponent<Image>().sprite = AbiViewData.AbilityData.ICON_BASE;
                    }
                    
                    _imageAbilityIcon_A.SetActive(false); 
                    _imageAbilityIcon_B.SetActive(false);

                }

                //MAGIC魔法強化

                if(AbiViewData.AbilityData.eVALUTYPE == EABILITYTYPE.MAGIC_ENHANCE)
                {
                        
                    // For MAGIC_ENHANCE, the main layer shows the enhanced magic's SPRITE_ICONA,
                    // found by ENHANCE_MAGICID; when that sprite is null the layer keeps its
                    // earlier state.
                    var magic = GameManager.Ins.magicMaster.MAGICs.Find(m => m.ID == abiviewdata.AbilityData.ENHANCE_MAGICID);
                    if (magic.SPRITE_ICONA != null)
                    {
                        _imageAbilityIcon_Main.SetActive(true);
                        _imageAbilityIcon_Main.GetComponent<Image>().sprite = magic.SPRITE_ICONA;
                    }
      
                }


                // For COMBO_PLUS, sub layers A and B show the icons of the magics in CONBOs[0] and
                // CONBOs[1], so the list needs at least two entries.
                if (AbiViewData.AbilityData.eVALUTYPE == EABILITYTYPE.COMBO_PLUS)
                {
                    //コンボプラス
                    var B = GameManager.Ins.magicMaster.MAGICs.Find(m => m.ID == abiviewdata.AbilityData.CONBOs[0]);
                    if(B.SPRITE_ICONA != null) 
                    { 
                        _imageAbilityIcon_A.SetActive(true);
                        _imageAbilityIcon_A.GetComponent<Image>().sprite = B.SPRITE_ICONA;
                    }
                    // The same variable is reused for the second magic lookup, which fills layer
                    // B.
                    B = GameManager.Ins.magicMaster.MAGICs.Find(m => m.ID == abiviewdata.AbilityData.CONBOs[1]);
                    if (B.SPRITE_ICONA != null)
                    {
                        _imageAbilityIcon_B.SetActive(true);
                        _imageAbilityIcon_B.GetComponent<Image>().sprite = B.SPRITE_ICONA;
                    }

                }else if(AbiViewData.AbilityData.eVALUTYPE == EABILITYTYPE.FLEX_COMBO_PLUS)
                {
                    //フレックスアビリティ
                    SetFlexImage(abiviewdata.charaData);
                }

                // Cost is (COST + amulet cost-down value) × Sale, rounded down; e.g. COST 45,
                // amulet value 0 and Sale 0.9 give Floor(40.5) = 40.
                float c;
                c =Mathf.Floor((AbiViewData.AbilityData.COST + SingletonMonoBehaviour<UtilityManager>.Ins.GetAmuletSkill_CostDownValue()) * AbiViewData.Sale);
                _textCost.GetComponent<TextMeshProUGUI>().text = c.ToString();

                // Only EDITMODE and SALEMODE check affordability; with a cost of 40, a LIFE
                // lacrima Number of 39 gives the shortage colour and 40 the default. The lookup
                // expects a LIFE entry in the save data.
                switch (AbiViewData.eVIEW_MODE)
                {
                    case EVIEW_MODE.EDITMODE:
                    case EVIEW_MODE.SALEMODE:
                        //不足カラーに
                        if (_saveData.lacrimaDatas.Find(lc => lc.eLACRIMAID == ELACRIMAID.LIFE).Number < Mathf.Floor(c))
                        {
                            _textCost.GetComponent<TextMeshProUGUI>().color = _systemMaster.SystemColor.SystemColorCostShortage;
                        }
                        else
                            _textCost.GetComponent<TextMeshProUGUI>().color = _systemMaster.SystemColor.SystemColorTextDefult;
                        break;
                    default:
                        _textCost.GetComponent<TextMeshProUGUI>().color = _systemMaster.SystemColor.SystemColorTextDefult;
                        break;
                }
            }


            // The callback runs from OnDestroy, when this icon object is destroyed.
            if (AbiViewData.UA != null)
            {
                DestroyEvent.AddListener(AbiViewData.UA);
            }

           

            // MaskView is optional; when given, the sprite layers are clipped to its rectangle.
            if (MaskView != null) { 
                SetClipRectToTarget(MaskView);
            }
        

            // READ applies LibEarnedView and NO_READ applies LibLockedView; for any other value no
            // view is applied here and the caller picks one.
            switch (AbiViewData.eLIBREAD)
            {
                case ELIBREAD.READ:
                    LibEarnedView();
                    break;
                case ELIBREAD.NO_READ:
                    LibLockedView();
                    break;
            }
        }
    

        /// <summary>
        /// Returns null when the object is null, through the null-conditional operator.
        /// </summary>
        private RectTransform GetRectTransform(GameObject obj)
        {
            return obj?.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Points the ClipRectToTarget of six layers at the target's RectTransform, so each of
        /// those layers must carry that component.
        /// </summary>
        public void SetClipRectToTarget(UnityEngine.GameObject targetObj)
        {
            GetClipRectToTarget(_imageAbilityIconBase).target = GetRectTransform(targetObj);
            GetClipRectToTarget(_imageAbilityIcon_A).target = GetRectTransform(targetObj);
            GetClipRectToTarget(_imageAbilityIcon_B).target = GetRectTransform(targetObj);

            GetClipRectToTarget(_imageAbilityIcon_Main).target = GetRectTransform(targetObj);

            GetClipRectToTarget(_imageAbilityIcon).target = GetRectTransform(targetObj);
            GetClipRectToTarget(_imageAbilityClosed).target = GetRectTransform(targetObj);
        }

        private ClipRectToTarget GetClipRectToTarget(UnityEngine.GameObject obj)
        {
            return obj?.GetComponent<ClipRectToTarget>();
        }

        /// <summary>
        /// For flex abilities, the two sub layers show the magics recorded in the character's
        /// current lacrima flex chain for this ability. Init calls it after AbiViewData is set,
        /// which this method reads.
        /// </summary>
        public void SetFlexImage(CharaData chara)
        {
            if (chara == null)
                return;

            //フレックスアビリティ
            if (chara.PlayerData.currentLacryma.flexChains.FindIndex(fl => fl.eABILITID == AbiViewData.AbilityData.ID) == -1) { 
                // A null character, or no chain entry whose eABILITID matches this ability's ID,
                // leaves the sub layers as Init set them.
                return;
            }


            // The first matching chain entry is used; the lookup is repeated for magicId_B below.
            var magicID = chara.PlayerData.currentLacryma.flexChains.Find(fl => fl.eABILITID == AbiViewData.AbilityData.ID).magicId_A;

            var B = GameManager.Ins.magicMaster.MAGICs.Find(m => m.ID == magicID);
            if (B.SPRITE_ICONA != null)
            {
                _imageAbilityIcon_A.SetActive(true);
                _imageAbilityIcon_A.GetComponent<Image>().sprite = B.SPRITE_ICONA;
            }
            magicID = chara.PlayerData.currentLacryma.flexChains.Find(fl => fl.eABILITID == AbiViewData.AbilityData.ID).magicId_B;
            B = GameManager.Ins.magicMaster.MAGICs.Find(m => m.ID == magicID);
            if (B.SPRITE_ICONA != null)
            {
                _imageAbilityIcon_B.SetActive(true);
                _imageAbilityIcon_B.GetComponent<Image>().sprite = B.SPRITE_ICONA;
            }
        }

        public void DrawLine(EABILITYICONWAY eABILITYICONWAY)
        {
        }

        /// <summary>
        /// ロックアイコンを表示する
        /// </summary>
        public void LockedView()
        {
            // Locked state: all layers take the locked tint and the closed overlay shows. Cost and
            // lacrima are hidden and the base takes the locked base colour; the lock image is left
            // as it was.
            AbiViewData.Status = EABILITYICONSTATUS.LOCKED;
            _imageAbilityIcon_Main.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityLocked;
            _imageAbilityIcon.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityLocked;
            _imageAbilityIconBase.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityLocked;

            _imageAbilityIcon_A.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityLocked;
            _imageAbilityIcon_B.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityLocked;

            _imageAbilityClosed.SetActive(true);

            _textCost.SetActive(false);
            _imageLacrima.SetActive(false);
            _imageBase.SetActive(true);
            _imageBase.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityBaseLocked;
        }

        /// <summary>
        /// 解放エフェクトを表示する
        /// </summary>
        public void OpendFX()
        {
            //解放演出
            GameObject Anim = Instantiate(_openFxPrefab);
            Anim.transform.SetParent(_imageAbilityIconBase.transform);
            Anim.transform.localPosition = Vector3.zero;
            Anim.GetComponent<ParticleSystem>().Play();

        }
        /// <summary>
        /// 所持アイコンを表示する
        /// </summary>
        public void OpendView(bool costflg=true)
        {
            // Opened state: all layers take the opened tint. The cost text follows costflg, so
            // passing false shows an opened icon without its price, while the lacrima image is
            // always shown here.
            AbiViewData.Status = EABILITYICONSTATUS.OPEND;
            _imageAbilityIcon_Main.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityOpend;
            _imageAbilityIcon.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityOpend;
            _imageAbilityIconBase.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityOpend;

            _imageAbilityIcon_A.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityOpend;
            _imageAbilityIcon_B.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityOpend;

            _imageAbilityClosed.SetActive(false);

            // Show or hide the cost text as costflg asks.
            _textCost.SetActive(costflg);
            _imageLacrima.SetActive(true);
            _imageBase.SetActive(true);
            _imageBase.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityBaseOpend;

        }

        /// <summary>
        /// 獲得エフェクトを表示する
        /// </summary>
        public void EarnedFX()
        {
            GameObject Anim = Instantiate(_earndFxPrefab);
            Anim.transform.SetParent(_imageAbilityIconBase.transform);
            Anim.transform.localScale=new Vector3(1,1,1);
            Anim.transform.localPosition = new Vector3(0,0, 0);
            Anim.GetComponent<ParticleSystem>().Play();

        }
        /// <summary>
        /// 獲得アイコンを表示する
        /// </summary>
        public void EarnedView(bool effect=true, bool star=false)
        {
            // Earned state: all layers take the earned tint and every overlay, including the lock,
            // is hidden.
            AbiViewData.Status = EABILITYICONSTATUS.EARNED;
            _imageAbilityIcon_Main.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;
            _imageAbilityIcon.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;
            _imageAbilityIconBase.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;

            _imageAbilityIcon_A.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;
            _imageAbilityIcon_B.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;

            _imageAbilityClosed.SetActive(false);
            _imageLock.SetActive(false);
            _imageLacrima.SetActive(false);
            _textCost.SetActive(false);
            _imageBase.SetActive(true);
            _imageBase.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityBaseEarnd;

            //キラキラをつける
            _imageAbilityIconBase.GetComponent<UIShiny>().SetEnable(true);
            Destroy(_preActiveFx);
            Destroy(_activeFx);

        }


        /// <summary>
        /// ロックアイコンを表示する
        /// </summary>
        public void LibLockedView()
        {
            // Library version of the locked state: it uses the disabled tint instead of the locked
            // tint and also hides the lock image.
            AbiViewData.Status = EABILITYICONSTATUS.LOCKED;
            _imageAbilityIcon_Main.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemLantanDisable;
            _imageAbilityIcon.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemLantanDisable;
            _imageAbilityIconBase.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemLantanDisable;

            _imageAbilityIcon_A.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemLantanDisable;
            _imageAbilityIcon_B.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemLantanDisable;

            _imageAbilityClosed.SetActive(true);

            _textCost.SetActive(false);
            _imageLock.SetActive(false);
            _imageLacrima.SetActive(false);
            _imageBase.SetActive(true);
            _imageBase.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityBaseLocked;
        }

        /// <summary>
        /// 獲得アイコンを表示する
        /// </summary>
        public void LibEarnedView(bool effect = true, bool star = false)
        {
            // Library version of the earned state: the same colours and overlays as EarnedView,
            // but without enabling the shine.
            AbiViewData.Status = EABILITYICONSTATUS.EARNED;
            _imageAbilityIcon_Main.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;
            _imageAbilityIcon.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;
            _imageAbilityIconBase.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;

            _imageAbilityIcon_A.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;
            _imageAbilityIcon_B.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;

            _imageAbilityClosed.SetActive(false);
            _imageLock.SetActive(false);
            _imageLacrima.SetActive(false);
            _textCost.SetActive(false);
            _imageBase.SetActive(true);
            _imageBase.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityBaseEarnd;

            Destroy(_preActiveFx);
            Destroy(_activeFx);

        }

        /// <summary>
        /// 発動するアイコンを表示する
        /// </summary>
        public void AciteveFX()
        {
            // SetParent keeps world position by default, so the local scale and position are reset
            // to sit the effect at the icon's centre at its parent's scale.
            GameObject Anim = Instantiate(_activateFxPrefab);
            Anim.transform.SetParent(_imageAbilityIcon.transform);
            Anim.transform.localScale = new Vector3(1, 1, 1);
            Anim.transform.localPosition = new Vector3(0, 0, 0);
            Anim.GetComponent<ParticleSystem>().Play();

        }


        /// <summary>
        /// 金額を赤くする
        /// </summary>
        public void SetShortage()
        {
            // Only recolours the cost text; a later Init picks the colour again from the view mode
            // and the lacrima count.
            _textCost.GetComponent<TextMeshProUGUI>().color = _systemMaster.SystemColor.SystemColorCostShortage;
        }


        /// <summary>
        /// スターをつける
        /// </summary>
        public void SetStar(bool effect=false)
        {
        }

        /// <summary>
        /// スターを削除する
        /// </summary>
        public void ClearStar()
        {
        }



        /// <summary>
        /// Shows the icon in earned colours with every overlay, the shadow and the cost hidden, and
        /// the base made transparent. It disables interaction and raycasts but keeps the alpha, so
        /// the icon stays visible and can't be clicked; Status is not changed.
        /// </summary>
        public void SetCoverView()
        {
            _imageAbilityIcon_Main.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;
            _imageAbilityIcon.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;
            _imageAbilityIconBase.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;

            _imageAbilityIcon_A.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;
            _imageAbilityIcon_B.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAbilityEarnd;

            _imageAbilityClosed.SetActive(false);
            _imageLock.SetActive(false);
            _imageLacrima.SetActive(false);
            _imageShadow.SetActive(false);
            _textCost.SetActive(false);
            _imageBase.SetActive(true);
            _imageBase.GetComponent<Image>().color = _gameManager.systemVariableMaster.SystemColor.SystemAlphaZero;

            this.gameObject.GetComponent<CanvasGroup>().interactable = false;
            this.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }


        /// <summary>
        /// Moves the icon to local Y 105 and fades its CanvasGroup to 0 together over 0.4 s with an
        /// InQuart ease, then destroys it, which runs OnDestroy.
        /// </summary>
        public void FadeAndDestoroy()
        {
            Sequence sq = DOTween.Sequence();
            // SetLink pauses both tweens while the object is disabled and resumes them on enable,
            // so an icon hidden mid-fade finishes the fade later.
            sq.Append(this.gameObject.transform.DOLocalMoveY(100+5, 0.4f).SetEase(Ease.InQuart).SetLink(this.gameObject, LinkBehaviour.PauseOnDisablePlayOnEnable)).Join(this.gameObject.GetComponent<CanvasGroup>().DOFade(0, 0.4f).SetEase(Ease.InQuart).SetLink(this.gameObject, LinkBehaviour.PauseOnDisablePlayOnEnable)).OnComplete(() =>
            {

                //破棄する
                Destroy(this.gameObject);

            });
        }


        /// <summary>
        /// Runs every registered UA callback once, then clears them so they cannot fire again.
        /// </summary>
        private void OnDestroy()
        {
            DestroyEvent.Invoke();
            DestroyEvent.RemoveAllListeners();

        }

        /// <summary>
        /// Stops the shine, sets its factor back to 0 and plays it again, so the sweep restarts
        /// from the beginning.
        /// </summary>
        public void ResetShiny()
        {
            _imageAbilityIconBase.GetComponent<UIShiny>().Stop(true);
            _imageAbilityIconBase.GetComponent<UIShiny>().effectFactor = 0;
            _imageAbilityIconBase.GetComponent<UIShiny>().Play(true);
        }
    }

    /// <summary>
    /// 描画するデータ
    /// </summary>
    [System.Serializable]
    public class AbilityIconViewData
    {
        /// <summary>
        /// Plain data passed to Init; it also carries the state that the view methods write back to
        /// Status.
        /// </summary>
        public int MatrixID;
        public Ability AbilityData;  //ステータスデータ
        public EABILITYICONSTATUS Status;  //ステータスデータ
        public List<EABILITYICONWAY> DrawWay;   //描画する線の方向
        /// <summary>
        /// Multiplier applied after the amulet adjustment; the default of 1 leaves the cost
        /// unchanged, e.g. 0.5 halves it before rounding down.
        /// </summary>
        public float Sale = 1;  //値段の減額
        /// <summary>
        /// Only EDITMODE and SALEMODE make Init compare the cost with the LIFE lacrima count.
        /// </summary>
        public RestManager.EVIEW_MODE eVIEW_MODE;
        /// <summary>
        /// 消えるときのイベント
        /// </summary>
        public UnityEngine.Events.UnityAction UA;
        /// <summary>
        /// タッチしたときのイベント
        /// </summary>
        public UnityEngine.Events.UnityAction TouchEvent_Lib;
        /// <summary>
        /// Picks which library view Init applies at the end.
        /// </summary>
        public COMDATA.ELIBREAD eLIBREAD;
        /// <summary>
        /// 奥行き
        /// </summary>
        public int SortingOrder = -1;
        /// <summary>
        /// 列
        /// </summary>
        public int Column;
        /// <summary>
        /// New表示を表示するか否か
        /// </summary>
        public bool NewFlg = false;
        /// <summary>
        /// キャラデータ
        /// </summary>
        public CharaData charaData = null;
    }
}
