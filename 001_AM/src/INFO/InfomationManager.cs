/*
 * Shows an information popup that announces unlocked or lost items one at a time, with sound,
 * particle effects and a sliding text panel. In the queued mode, Initialized hooks the close
 * button and the console shortcut to NextMassageOpen. That method takes the first InfomationData
 * from the save data, builds its icon and texts in UpdateInfoMassage, and closes through
 * CloseScreen once the list is empty. In the cut mode, CutInitialized shows the single amulet
 * named by the input object through CutSceneInfo, and the next press closes the screen. Each
 * message first wipes the previous one via ClearMessage, and both close paths invoke the input's
 * end callbacks before GameManager closes the screen.
 */
using DG.Tweening;
using CALBETEC.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace INFO
{
    /// <summary>
    /// Singleton screen controller. Either Initialized or CutInitialized must run before any button
    /// or shortcut callback fires, because the close methods read _infomationManager_In and the
    /// queued path reads _saveData, both of which are only assigned there.
    /// </summary>
    public class InfomationManager : SingletonMonoBehaviour<InfomationManager>
    {
        [SerializeField] GameObject _backPanel;
        /// <summary>
        /// Text panel that is placed at FromInformationPanelPos and tweened in on the X axis at the
        /// start of every message.
        /// </summary>
        [SerializeField] GameObject _panelnfomation;
        [SerializeField] GameObject _imageBackGround;
        [SerializeField] GameObject _calbetec_book_logo_1;
        /// <summary>
        /// Parent of the amulet icon instance, so the icon is not placed under _panelGet, whose
        /// Image is made transparent for amulet messages.
        /// </summary>
        [SerializeField] GameObject _fadePanel;
        /// <summary>
        /// Image holder for guild, quest, character, difficulty and slot icons, and parent of the
        /// magic command instance. Its sprite, colour and size are changed per message and reset by
        /// ClearMessage and by UpdateInfoMassage.
        /// </summary>
        [SerializeField] GameObject _panelGet;
        [SerializeField] GameObject _TextNew;
        [SerializeField] GameObject _TextDescription;
        [SerializeField] GameObject _TextMessage;
        [SerializeField] GameObject _TextMessageTitle;
        /// <summary>
        /// Scene object that is destroyed when a LOST_AMULET entry is shown.
        /// </summary>
        [SerializeField] GameObject _fxNew;
        /// <summary>
        /// Prefab instantiated as a child of the amulet icon for a lost amulet.
        /// </summary>
        [SerializeField] GameObject _fxLost;
        [SerializeField] GameObject _ButtonClose;
        /// <summary>
        /// Indicator component of the close button. Its callback decides whether a press advances
        /// the queue or closes the screen.
        /// </summary>
        [SerializeField] ButtonIndicatorController _ButtonClose_I;

        /// <summary>
        /// Particle prefab played for every message except a lost amulet.
        /// </summary>
        [SerializeField] GameObject _fxPrefab;
        /// <summary>
        /// Currently playing effect instance. It is destroyed and replaced at the start of each
        /// message and destroyed again on close.
        /// </summary>
        [SerializeField] GameObject _fxOBJ;
        /// <summary>
        /// Amulet icon instance for the current message. It is assigned at runtime and destroyed by
        /// ClearMessage.
        /// </summary>
        [SerializeField] GameObject _amuletIcon;
        /// <summary>
        /// Magic command instance for an ADD_MAGIC message. It is destroyed and nulled at the start
        /// of every message, since ClearMessage does not touch it.
        /// </summary>
        [SerializeField] GameObject _magicCommand;
        [SerializeField] GameObject _magicCommandPrefab;

        GameObject magicComand;
        /// <summary>
        /// Input for the current session, set by Initialized or CutInitialized. The cut path reads
        /// eAMULETID from it, and both close paths read its end callbacks.
        /// </summary>
        InfomationManager_In _infomationManager_In = null;
        /// <summary>
        /// Save data whose infomationDatas list is the queue of pending messages. Entries are
        /// removed from it as they are shown.
        /// </summary>
        private SaveData _saveData;

        #region 初期化処理
        void Awake()
        {
        }

        /// <summary>
        /// Starts the queued mode. The first message is shown immediately by the call to
        /// NextMassageOpen, so the opening press sound is played on entry too. If the queue is
        /// already empty, that same call closes the screen before the shortcut is set.
        /// </summary>
        public void Initialized(InfomationManager_In infomationManager_In)
        {
            _infomationManager_In = infomationManager_In;
            _ButtonClose_I.SetCallback(() => NextMassageOpen());
            _saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            NextMassageOpen();
            SetShortCut();
            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(true);
        }

        /// <summary>
        /// Advances the queue: shows the next pending entry, or, when none is left, clears
        /// shortcuts, removes the effect, turns the depth switch back off and closes with
        /// CloseScreen.
        /// </summary>
        private void NextMassageOpen()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1);
            if (0 < _saveData.infomationDatas.Count)
            {
                UpdateInfoMassage();
            }
            else
            {
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
                Destroy(_fxOBJ);
                SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(false);
                CloseScreen();
            }
        }

        /// <summary>
        /// Close path for the cut mode, reached from the console shortcut set by SetShortCutCut. It
        /// ends in CloseScreenCut, which skips the auto save and the switch back to the GUILD
        /// shortcut screen.
        /// </summary>
        private void NextMassageOpenCut()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1);
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            Destroy(_fxOBJ);
            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(false);
            CloseScreenCut();

        }
        /// <summary>
        /// Starts the cut mode for one amulet. The on-screen button closes through CloseScreen,
        /// while the console shortcut closes through NextMassageOpenCut.
        /// </summary>
        public void CutInitialized(InfomationManager_In infomationManager_In)
        {
            _infomationManager_In = infomationManager_In;
            _ButtonClose_I.SetCallback(() =>
            {
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
                Destroy(_fxOBJ);
                SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(false);
                CloseScreen();
            });
            CutSceneInfo();
            SetShortCutCut();
            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(true);
        }

        /// <summary>
        /// Builds the single-amulet message for the cut mode from _infomationManager_In.eAMULETID.
        /// Nothing is taken from the save data queue. The title text is left empty, and the text
        /// colours are not reset.
        /// </summary>
        private void CutSceneInfo()
        {
            //魔法の表示
            Destroy(_magicCommand);
            _magicCommand = null;


            //エフェクトの開始
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_adv_zoomin, false, 0, 1);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl, false, 0, 1);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_ice_light, false, 0, 1);

            // The effect is parented to this object only to set its offset of 25 up in local
            // space. SetParent keeps the world position by default, so after it is moved under the
            // main canvas it stays at that spot.
            Destroy(_fxOBJ);
            _fxOBJ = Instantiate(_fxPrefab);
            _fxOBJ.transform.SetParent(this.gameObject.transform);
            _fxOBJ.transform.localPosition = new Vector3(0, 25, 0);
            _fxOBJ.transform.SetParent(SingletonMonoBehaviour<GameManager>.Ins.GetMainCanvas().transform);
            _fxOBJ.GetComponent<ParticleSystem>().Play();



            // Must run before the icon is built and the texts are set. It would otherwise destroy
            // the new icon and blank the new texts.
            ClearMessage();


            
            if(SingletonMonoBehaviour<GameManager>.Ins.LANG== COMDATA.ELANG.THAI)
            {
                // Only Thai gets a fixed line spacing. Other languages keep whatever spacing the
                // component already has.
                _TextDescription.GetComponent<TextMeshProUGUI>().lineSpacing = 40;
            }
             //Text用パネル


            _panelnfomation.transform.localPosition = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenInfomation.FromInformationPanelPos;
            // The panel jumps to its start position and slides along X to the
            // ScreenInfomation.MoveY value, using the configured duration and ease. Setting the
            // start position first makes the slide replay for every message.
            _panelnfomation.transform.DOLocalMoveX(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenInfomation.MoveY, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenInfomation.MoveDuration, false).SetEase(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenInfomation.MoveEase);



            StringConv stringConv = new StringConv();
            string Name;
            string Desc;




            //アミュレットアイコン
            _amuletIcon = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.AmuletIcon);
            // Find returns null when no amulet has this ID. The lines below assume a match exists.
            AMULET.Amulet a = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find(am => am.ID == _infomationManager_In.eAMULETID);
            AMURETICON.AmuletIconViewData childData = new AMURETICON.AmuletIconViewData();
            childData.AmuletData = a;
            childData.Status = AMURETICON.EABILITYICONSTATUS.OPEND;
            childData.eVIEW_MODE = RestManager.EVIEW_MODE.VIEWMODE;
            childData.SortingOrder = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenInfomation.AmuletIconSortingOder;
            _amuletIcon.GetComponent<AMURETICON.AmuletIconManager>().Init(childData, null);
            _amuletIcon.transform.SetParent(_fadePanel.transform);
            _amuletIcon.transform.localPosition = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenInfomation.AmuletIconPos;
            _amuletIcon.GetComponent<CanvasGroup>().interactable = false;


            Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_INFO_ADD_AMULET.ToString());
            // Description is the amulet's localized name, a line break, then the effect text.
            // Unlike the queued path, the effect text is not passed through GetStringRegexMain,
            // and "*" is not turned into line breaks.
            Desc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _infomationManager_In.eAMULETID.ToString()) + System.Environment.NewLine + SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffect(a);

            GetTextMeshProUGUI(_TextMessage).text = Name;
            GetTextMeshProUGUI(_TextDescription).text = Desc;


            _amuletIcon.GetComponent<AMURETICON.AmuletIconManager>().HideBase();
            _amuletIcon.GetComponent<RectTransform>().localScale = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenInfomation.AmuletIconScale;


            //画像を表示しないようにする
            GetImage(_panelGet).color= SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAlphaZero;

        }

        
        /// <summary>
        /// Shows the oldest pending entry. Entries are taken first-in-first-out from index 0 and
        /// removed before anything is displayed, so an entry counts as consumed even if building
        /// its view fails partway.
        /// </summary>
        private void UpdateInfoMassage()
        {
            InfomationData infodata = _saveData.infomationDatas[0];
            _saveData.infomationDatas.RemoveAt(0);

            //魔法の表示
            Destroy(_magicCommand);
            _magicCommand = null;
            // A lost amulet gets a different pair of sounds and no sparkle effect; its own effect
            // is attached to the icon further down.
            if (infodata.eINFO != EINFO_TYPE.LOST_AMULET) {

                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_adv_zoomin, false, 0, 1);
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl, false, 0, 1);
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_ice_light, false, 0, 1);
            }
            else
            {
                //外れたとき
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_ice_light, false, 0, 1);
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_block_break, false, 0, 1);
            }

            //エフェクトの開始

            Destroy(_fxOBJ);
            if (infodata.eINFO != EINFO_TYPE.LOST_AMULET)
            {
                
                _fxOBJ = Instantiate(_fxPrefab);
                _fxOBJ.transform.SetParent(this.gameObject.transform);
                _fxOBJ.transform.localPosition = new Vector3(0, 25, 0);
                _fxOBJ.transform.SetParent(SingletonMonoBehaviour<GameManager>.Ins.GetMainCanvas().transform);
                _fxOBJ.GetComponent<ParticleSystem>().Play();
                
            }




            ClearMessage();




            //内容用

            GetTextMeshProUGUI(_TextMessage).color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
            // Colours are reset every message because a LOSTAMULET title and a lost amulet's red
            // message text would otherwise carry over to the next entry.
            GetTextMeshProUGUI(_TextMessageTitle).color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
           


            // The title depends on how the entry arrived. Any in-type not listed here leaves the
            // title empty, as ClearMessage blanked it.
            switch ( infodata.eINFO_IN_TYPE )
            {
                case EINFO_IN_TYPE.RANKBOUNUS:
                    GetTextMeshProUGUI(_TextMessageTitle).text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_INFO_ADD_RANK_BONUS);
                    break;
                case EINFO_IN_TYPE.ACHIEVE:
                    // Only ACHIEVE entries apply their amulet here. Other in-types do not call
                    // SetAmulet in this class.
                    _saveData.SetAmulet(infodata.aMULETID);//その場ですぐ適応される仕組みにしてある。_infomationManager_In.eAMULETIDではだめ
                    GetTextMeshProUGUI(_TextMessageTitle).text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_INFO_ADD_ACHIVE);
                    break;
                case EINFO_IN_TYPE.LOSTAMULET:
                    //失われていました
                    GetTextMeshProUGUI(_TextMessageTitle).text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_INFOMATION_GET_LOSTAMULET);
                    GetTextMeshProUGUI(_TextMessageTitle).color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorSpdungeonBackGround_Light;
                    break;
            }

            _panelnfomation.transform.localPosition = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenInfomation.FromInformationPanelPos;
            _panelnfomation.transform.DOLocalMoveX(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenInfomation.MoveY, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenInfomation.MoveDuration, false).SetEase(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenInfomation.MoveEase);



            StringConv stringConv = new StringConv();
            string Name;
            string Desc;


            // ADD_AMULET_SLOT enlarges _panelGet, so its size is set back to 128 by 128 before
            // every message.
            _panelGet.GetComponent<RectTransform>().sizeDelta = new Vector2(128, 128); // もとに戻す

            #region メッセージを作る
            // Builds the icon and texts from the entry kind. Any kind not listed keeps the empty
            // texts left by ClearMessage.
            switch (infodata.eINFO)
            {
                #region AMULET
                case EINFO_TYPE.ADD_AMULET:
                case EINFO_TYPE.LOST_AMULET:
                    //アミュレットアイコン
                    _amuletIcon = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.AmuletIcon);
                    AMULET.Amulet a = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find(am => am.ID == infodata.aMULETID);
                    AMURETICON.AmuletIconViewData childData = new AMURETICON.AmuletIconViewData();
                    childData.AmuletData = a;
                    childData.Status = AMURETICON.EABILITYICONSTATUS.OPEND;
                    childData.eVIEW_MODE = RestManager.EVIEW_MODE.VIEWMODE;
                    childData.SortingOrder = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenInfomation.AmuletIconSortingOder;
                    _amuletIcon.GetComponent<AMURETICON.AmuletIconManager>().Init(childData, null);
                    _amuletIcon.transform.SetParent(_fadePanel.transform);
                    _amuletIcon.transform.localPosition = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenInfomation.AmuletIconPos;
                    _amuletIcon.GetComponent<CanvasGroup>().interactable = false;


                    Name = "";
                    // For a LOSTAMULET in-type the message line stays empty. The title set above
                    // carries the text instead.
                    if(infodata.eINFO_IN_TYPE != EINFO_IN_TYPE.LOSTAMULET)
                    {
                        Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_INFO_ADD_AMULET.ToString());
                    }
                   
                    // Default description is the amulet's name, a line break, then its effect text
                    // after GetStringRegexMain, with each "*" turned into a line break.
                    Desc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, infodata.aMULETID.ToString()) + System.Environment.NewLine + SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegexMain(SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffect(a)).Replace("*", System.Environment.NewLine);

                    // For a LOSTFLG amulet whose first value adds a real skill to a specific
                    // character, the first line uses the AM_LOST_16 name entry instead of the
                    // amulet's own name. This reads AMULETVALUES[0], so the amulet needs at least
                    // one value.
                    if (a.LOSTFLG && a.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.SKILL_ADD && a.AMULETVALUES[0].ADD_SKILL != ABILITY.EABILITID.AB_NONE && a.eCHARAID != CHAR.ECHARAID.CH_None)
                    {
                        Desc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, AMULET.EAMULETID.AM_LOST_16.ToString()) + System.Environment.NewLine + SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegexMain(SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffect(a)).Replace("*", System.Environment.NewLine);
                    }

                    // An EX card amulet replaces both variants above. It gets the AM_LOST_16 name
                    // line, then the SYSTEM_EXCARD format filled with the name of the first entry
                    // of eX_MAGIC_LIST, then the amulet's own name and effect text. The list must
                    // therefore hold at least one entry.
                    if (a.AMULETVALUES[0].EXCard) //EX追加アミュレットだった場合
                    {
                        Desc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, AMULET.EAMULETID.AM_LOST_16.ToString()) + System.Environment.NewLine;
                        StringConv st = new StringConv();
                        st.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXCARD.ToString());
                        st.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, a.AMULETVALUES[0].eX_MAGIC_LIST[0].ToString());
                        Desc += SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(st, false);
                        Desc += System.Environment.NewLine + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, infodata.aMULETID.ToString()) + System.Environment.NewLine + SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegexMain(SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffect(a)).Replace("*", System.Environment.NewLine);
                    }

                    GetTextMeshProUGUI(_TextMessage).text = Name;
                    GetTextMeshProUGUI(_TextDescription).text = Desc;


                    // A LOST_AMULET entry overrides the texts just set. The icon drops 20 units,
                    // the title and description are emptied, and the message becomes a leading
                    // blank line followed by the red lost text. The icon also fades to half
                    // opacity over 3 seconds.
                    if (infodata.eINFO == EINFO_TYPE.LOST_AMULET)
                    {
                        Destroy(_fxNew);
                        _amuletIcon.transform.localPosition = new Vector3(_amuletIcon.transform.localPosition.x, _amuletIcon.transform.localPosition.y - 20);
                        GetTextMeshProUGUI(_TextMessageTitle).text = "";
                        _amuletIcon.GetComponent<CanvasGroup>().DOFade(0.5f, 3);
                        GetTextMeshProUGUI(_TextMessage).text = System.Environment.NewLine + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_INFO_ADD_LOST.ToString());
                        GetTextMeshProUGUI(_TextMessage).color = Color.red;
                        GetTextMeshProUGUI(_TextDescription).text = "";


                        // The lost effect is a child of the icon. Destroying the icon in
                        // ClearMessage on the next message therefore removes it as well.
                        _fxOBJ = Instantiate(_fxLost);
                        _fxOBJ.transform.SetParent(_amuletIcon.transform);
                        _fxOBJ.transform.localPosition = new Vector3(0, 0, 0);
                        _fxOBJ.transform.localScale = new Vector3(1, 1, 1);
                        _fxOBJ.GetComponent<ParticleSystem>().Play();

                    }


                    _amuletIcon.GetComponent<AMURETICON.AmuletIconManager>().HideBase();
                    _amuletIcon.GetComponent<RectTransform>().localScale = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenInfomation.AmuletIconScale;


                    //画像を表示しないようにする
                    GetImage(_panelGet).color= SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAlphaZero;
                    break;
                #endregion

                case EINFO_TYPE.ADD_MAGIC:

                    MAGIC.Magic magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(am => am.ID == infodata.eMAGICID);



                    MagicCommandManager.MagicViewData genninData = new MagicCommandManager.MagicViewData();
                    MAGIC.MagicSlotData genninSkill = new MAGIC.MagicSlotData();
                    // For DAMAGE_BY_MP_VALUE magic, the cost and current max MP shown are 0. For
                    // any other kind, both are set to MPCOST, so a magic costing 12 shows 12 of
                    // 12.
                    if (magic.EMAGIC_POWER_CALC_KIND == MAGIC.EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE)
                    {
                        genninData.Cost = 0;
                        genninData.CurrentMaxMp = 0;
                    }
                    else
                    {
                        genninData.Cost = magic.MPCOST;
                        genninData.CurrentMaxMp = magic.MPCOST;
                    }
                    

                    genninData.Magic = magic;
                    genninData.magicSlotData = genninSkill;
                    genninData.Value = SingletonMonoBehaviour<UtilityManager>.Ins.CalcBasePower(magic);
                    genninData.SortingOder = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenLibraryVariable.IconSortingOder;
                    // The command is placed at the local origin of _panelGet. It is destroyed at
                    // the start of the next message.
                    _magicCommand = Instantiate(_magicCommandPrefab);
                    _magicCommand.GetComponent<MagicCommandManager>().Init(genninData, null);
                    _magicCommand.transform.SetParent(_panelGet.transform);
                    _magicCommand.transform.localPosition = new Vector3(0, 0);


                    Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_INFO_ADD_MAGIC.ToString());
                    stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_INFO_ADD_MAGIC_DESC.ToString());
                    // CHARA_NAME is filled with the magic's localized name and VALUE with its
                    // character's name. The SYSTEM_INFO_ADD_MAGIC_DESC format decides where each
                    // appears.
                    stringConv.CHARA_NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, magic.ID.ToString());
                    stringConv.VALUE=SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, magic.eCHARAID.ToString());
                    Desc = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv,false);


                    GetTextMeshProUGUI(_TextMessage).text = Name;
                    GetTextMeshProUGUI(_TextDescription).text = Desc;


                    //画像を表示しないようにする
                    GetImage(_panelGet).color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAlphaZero;

                    break;
                // Guild, quest, character and difficulty entries show their icon through
                // _panelGet's Image. That Image is visible here because ClearMessage restored its
                // default colour.
                case EINFO_TYPE.ADD_GUILD:
                    // As with the other lookups, Find returns null for an unknown ID, and guild.ID
                    // and guild.ICON are then dereferenced.
                    GUILD.Guild guild = SingletonMonoBehaviour<GameManager>.Ins.guildMaster.Guilds.Find(am => am.ID == infodata.eGUILDID);
                    Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_INFO_ADD_GUILD.ToString());
                    stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_INFO_ADD_GUILD_DESC.ToString());
                    stringConv.CHARA_NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, guild.ID.ToString());
                    Desc = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv,false);

                    GetTextMeshProUGUI(_TextMessage).text = Name;
                    GetTextMeshProUGUI(_TextDescription).text = Desc;
                    GetImage(_panelGet).sprite = guild.ICON;
                    break;
                case EINFO_TYPE.ADD_QUEST:
                    QUEST.Quest quest = SingletonMonoBehaviour<GameManager>.Ins.questMaster.Quests.Find(dm => dm.ID == infodata.qUESTID);

                    stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_INFO_ADD_QUEST.ToString());
                    stringConv.CHARA_NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, infodata.qUESTID.ToString());
                    // For quests and characters, the formatted string with the name goes into the
                    // message line, and the description is a fixed localized string. This is the
                    // reverse of the guild case.
                    Name = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv,false);
                    Desc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_INFO_ADD_QUEST_DESC.ToString());


                    GetTextMeshProUGUI(_TextMessage).text = Name;
                    GetTextMeshProUGUI(_TextDescription).text = Desc;
                    GetImage(_panelGet).sprite = quest.QuestIcon;
                    break;
                case EINFO_TYPE.ADD_CHARA:
                    CHAR.Chara chara = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(ca => ca.ID == infodata.eCHARAID);

                    stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_INFO_ADD_CHARA.ToString());
                    stringConv.CHARA_NAME= SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, infodata.eCHARAID.ToString());
                    Name = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv, false);
                    Desc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_INFO_ADD_CHARA_DESC.ToString());


                    GetTextMeshProUGUI(_TextMessage).text = Name;
                    GetTextMeshProUGUI(_TextDescription).text = Desc;
                    GetImage(_panelGet).sprite = chara.IMGFACE;
                    break;

                case EINFO_TYPE.ADD_DIFFICULTY:
                    Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DIFFICUTY_INFO_TITLE.ToString());
                    Desc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DIFFICUTY_INFO_DESC.ToString());



                    GetTextMeshProUGUI(_TextMessage).text = Name;
                    GetTextMeshProUGUI(_TextDescription).text = Desc;
                    GetImage(_panelGet).sprite = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.ImageQuestDifficultyIcon;
                    break;
                case EINFO_TYPE.ADD_AMULET_SLOT:
                    Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULET_SLOT_ADD_INFO.ToString());
                    Desc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULET_SLOT_ADD_DESC.ToString());



                    GetTextMeshProUGUI(_TextMessage).text = Name;
                    GetTextMeshProUGUI(_TextDescription).text = Desc;
                    // The only case that resizes _panelGet. The size is undone at the start of the
                    // next message.
                    _panelGet.GetComponent<RectTransform>().sizeDelta = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenInfomation.AmuletSlotIconSize;
                    GetImage(_panelGet).sprite = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.ImageAmuletSlot;
                    break;

            }
            #endregion
        }

        /// <summary>
        /// Removes the previous message's amulet icon, sprite and texts, and restores _panelGet's
        /// default opacity. It does not reset text colours, the panel size or the magic command;
        /// UpdateInfoMassage handles those separately.
        /// </summary>
        private void ClearMessage()
        {
            if (_amuletIcon != null)
            {
                Destroy(_amuletIcon);
                _amuletIcon = null;
            }
            GetImage(_panelGet).sprite = null;
            GetTextMeshProUGUI(_TextMessage).text = "";
            GetTextMeshProUGUI(_TextDescription).text = "";
            GetTextMeshProUGUI(_TextMessageTitle).text = "";
            GetImage(_panelGet).color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAlphaDefult;
        }

        /// <summary>
        /// Fetches the component on each call. An object without a TextMeshProUGUI gives null, and
        /// the caller's property access then throws.
        /// </summary>
        private TextMeshProUGUI GetTextMeshProUGUI(GameObject obj)
        {
           return obj.GetComponent<TextMeshProUGUI>();
        }

        private Image GetImage(GameObject obj)
        {
            return obj.GetComponent<Image>();
        }

        
        /// <summary>
        /// Queued-mode close. It auto-saves first, so the removals from infomationDatas are in the
        /// save data when it runs. It then invokes EndEvent and EndEvent_UI, when set, before
        /// switching the shortcut screen back to GUILD and asking GameManager to close this screen.
        /// </summary>
        private void CloseScreen()
        {
            SingletonMonoBehaviour<GameManager>.Ins.AutoSave(true);
            if (_infomationManager_In.EndEvent != null)
            {
                _infomationManager_In.EndEvent.Invoke();
            }
            if (_infomationManager_In.EndEvent_UI != null) _infomationManager_In.EndEvent_UI.Invoke();

            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetScreen(COMDATA.ESCREEN.GUILD);
            SingletonMonoBehaviour<GameManager>.Ins.CloseInfomationScreen();
        }

        /// <summary>
        /// Cut-mode close. Like CloseScreen it runs both end callbacks before closing, but it
        /// neither auto-saves nor switches the shortcut screen.
        /// </summary>
        private void CloseScreenCut()
        {
         
            if (_infomationManager_In.EndEvent != null)
            {
                _infomationManager_In.EndEvent.Invoke();
            }
            if (_infomationManager_In.EndEvent_UI != null) _infomationManager_In.EndEvent_UI.Invoke();
            SingletonMonoBehaviour<GameManager>.Ins.CloseInfomationScreen();
        }
        /// <summary>
        /// Binds the console shortcut at the bottom right to the same NextMassageOpen as the
        /// button, labelled with the SYSTEM_SHORTCUT_NEXT text. It then marks the shortcut screen
        /// as INFO; CloseScreen later resets it to GUILD.
        /// </summary>
        private void SetShortCut()
        {
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_ButtonClose, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_NEXT.ToString()), false, false, "", false, false, false, 1f, () => { NextMassageOpen(); });


            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetScreen(COMDATA.ESCREEN.INFO);
        }

        private void SetShortCutCut()
        {

            //どうしてもClearShortCut書いておきたい
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            // Same binding as SetShortCut, except the shortcut closes through NextMassageOpenCut
            // instead of advancing a queue.
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_ButtonClose, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_NEXT.ToString()), false, false, "", false, false, false, 1f, () => { NextMassageOpenCut(); });


            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetScreen(COMDATA.ESCREEN.INFO);
        }

        #endregion
    }
}
