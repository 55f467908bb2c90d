/*
 * Provides UtilityManager helpers for battle and menu presentation: colour lookups from the system
 * colour master, text cut-ins and name boards spawned under sub canvases, and numbers adjusted by
 * abilities, deck bonuses, buffs and amulets. Cut-ins from the SetCutin methods are kept in
 * cutinobj so AwayText or AwayDungeonClear can later dismiss the latest one. Name boards collect
 * in _nameBoards until an AwayNameBoard overload empties the list. The cost and modifier methods
 * share one pattern: start from a base value, look up each ability, deck bonus or active buff by
 * ID in its GameManager master list, then add or subtract the matching values. Each ID must exist
 * in its master list, because the entry that Find returns is used directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cysharp.Threading.Tasks;
using TMPro;
using Sirenix.OdinInspector;


public partial class UtilityManager : SingletonMonoBehaviour<UtilityManager>
{

	/// <summary>
	/// Colours the TextMeshProUGUI on stringobject by magic type, so the object must carry that
	/// component. ATTACK, SPATTAK and any unlisted type share the damage colour.
	/// </summary>
	public void SetFontColor(MAGIC.EMAGICTYPE eMAGICTYPE, GameObject stringobject)
	{
		switch (eMAGICTYPE)
		{
			case MAGIC.EMAGICTYPE.ATTACK:
			case MAGIC.EMAGICTYPE.SPATTAK:
				stringobject.GetComponent<TextMeshProUGUI>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorMagicValue_Damage;
				break;

			case MAGIC.EMAGICTYPE.DEFFENSE:
				stringobject.GetComponent<TextMeshProUGUI>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorMagicValue_Guard;
				break;

			case MAGIC.EMAGICTYPE.SPCIAL:
				// A special value whose text is exactly "0" gets the alpha-zero colour, which
				// hides it instead of showing a zero.
				if (stringobject.GetComponent<TextMeshProUGUI>().text == "0")
				{
					stringobject.GetComponent<TextMeshProUGUI>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemAlphaZero;
				}
				else
				{
					stringobject.GetComponent<TextMeshProUGUI>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorMagicValue_Special;
				}
				break;

			case MAGIC.EMAGICTYPE.SUPPORT:
				stringobject.GetComponent<TextMeshProUGUI>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorMagicValue_Buff;
				break;

			default:
				stringobject.GetComponent<TextMeshProUGUI>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorMagicValue_Damage;
				break;
		}
	}

	/// <summary>
	/// Maps a magic kind to the colour of battle text. Plain DMG uses the default alpha colour,
	/// while DMG_INJURY uses the check-red colour, so the two damage kinds look different.
	/// </summary>
	public Color GetBattleTextFontColor(MAGIC.EMAGICKIND eMAGICKIND)
	{
		Color color;
		switch (eMAGICKIND)
		{
			case MAGIC.EMAGICKIND.BLOCK:
				color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorMagicValue_Guard;
				break;

			case MAGIC.EMAGICKIND.HEAL_MP:
				color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorMagicValue_MpHeal;
				break;
		
			case MAGIC.EMAGICKIND.HEAL:
				color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorMagicValue_Heal;
				break;

			case MAGIC.EMAGICKIND.DMG:
				color = GameManager.Ins.systemVariableMaster.SystemColor.SystemAlphaDefult;
				break;

			case MAGIC.EMAGICKIND.DMG_INJURY:
				color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColor_CheckRed;
				break;

			default:
				color = GameManager.Ins.systemVariableMaster.SystemColor.SystemAlphaDefult_TEXT;
				break;
		}

		return color;
	}

	/// <summary>
	/// Returns the buff colour only for SUPPORT magic. Every other type gets the default alpha
	/// colour.
	/// </summary>
	public Color GetPopDamageColor(MAGIC.EMAGICTYPE TYPE)
	{
		Color color;

		if (TYPE == MAGIC.EMAGICTYPE.SUPPORT)
		{
			color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorMagicValue_Buff;
		}
		else
		{
			color = GameManager.Ins.systemVariableMaster.SystemColor.SystemAlphaDefult;
		}

		return color;
	}

    /// <summary>
    /// Spawns a text cut-in on _canvasSub, centres it, and starts it with the localized text whose
    /// key is msg. auto is passed straight to CutInTextManager.SetStart, and the instance replaces
    /// whatever cutinobj held before.
    /// </summary>
    public void SetCutinText(string msg , bool auto = true)
    {
        cutinobj = Instantiate(_CutInTextPrefab);
        cutinobj.transform.SetParent( _canvasSub.transform );
        cutinobj.transform.localPosition = UnityEngine.Vector3.zero;
        cutinobj.GetComponent<CutInTextManager>().SetStart(GetString(COMDATA.ESTRINGTABLE.INPUT , msg), auto) ;
    }

    /// <summary>
    /// Works like SetCutinText but uses the escape prefab. The result is kept in cutinobj, so
    /// AwayText can dismiss it.
    /// </summary>
    public void SetCutinEscapeText(string msg , bool auto = true)
    {

        cutinobj = Instantiate(_CutInTextEscapePrefab);
        cutinobj.transform.SetParent( _canvasSub.transform );
        cutinobj.transform.localPosition = UnityEngine.Vector3.zero;
        cutinobj.GetComponent<CutInTextManager>().SetStart(GetString(COMDATA.ESTRINGTABLE.INPUT , msg), auto) ;
    }

        /// <summary>
        /// Uses the same prefab and steps as SetCutinText, so a failure cut-in looks the same as a
        /// normal one.
        /// </summary>
        public void SetCutinFailureText(string msg , bool auto = true)
    {

        cutinobj = Instantiate(_CutInTextPrefab);
        cutinobj.transform.SetParent( _canvasSub.transform );
        cutinobj.transform.localPosition = UnityEngine.Vector3.zero;
        cutinobj.GetComponent<CutInTextManager>().SetStart(GetString(COMDATA.ESTRINGTABLE.INPUT , msg), auto) ;
    }   

    /// <summary>
    /// Shows the dungeon-clear cut-in through CutInTextClearManager, not CutInTextManager. It must
    /// be dismissed with AwayDungeonClear, because AwayText looks up the other component.
    /// </summary>
    public void SetCutinDungeonClear()
    {

        cutinobj = Instantiate(_CutInTextClearPrefab);
        cutinobj.transform.SetParent( _canvasSub.transform );
        cutinobj.transform.localPosition = UnityEngine.Vector3.zero;
        cutinobj.GetComponent<CutInTextClearManager>().SetStart(GetString(COMDATA.ESTRINGTABLE.INPUT , COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_E_DUNGEON_CLEAR)) ;
    }    

    /// <summary>
    /// Runs the clear cut-in's Away coroutine on this manager. cutinobj must hold an object made by
    /// SetCutinDungeonClear.
    /// </summary>
    public void AwayDungeonClear()
    {
        StartCoroutine( cutinobj.GetComponent<CutInTextClearManager>().Away() );
    }    

    /// <summary>
    /// Runs Away on the CutInTextManager of the most recent cut-in stored in cutinobj.
    /// </summary>
    public void AwayText()
    {
        StartCoroutine( cutinobj.GetComponent<CutInTextManager>().Away() );
    }
    public void SetCutinVictory()
    {
        // The local variable hides the cutinobj field, so the victory cut-in is not stored.
        // AwayText therefore still acts on the previously stored cut-in, and this one always
        // starts with auto set to true.
        var cutinobj = Instantiate(_CutInVictoryTextPrefab);
        cutinobj.transform.SetParent( _canvasSub.transform );
        cutinobj.transform.localPosition = UnityEngine.Vector3.zero;

        cutinobj.GetComponent<CutInTextManager>().SetStart(GetString(COMDATA.ESTRINGTABLE.INPUT , COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ENEMY_DEFEAT), true) ;
    }

    /// <summary>
    /// 能力による継続ターン延長を取得.
    /// </summary>
    public int GetAbilityBuffTurn(CHAR.CharaData charaData)
    {

        // Adds up VALUE over the current lacryma's BUFF_TURN abilities. A null character gives 0,
        // and a repeated ability ID is counted once per occurrence.
        int BuffTurnValue = 0;

        if (charaData == null)
        {
            return BuffTurnValue;
        }
        //ラクリマからアビリティ取得
        foreach (ABILITY.EABILITID axabit in charaData.PlayerData.currentLacryma.AbilityIds)
        {
            var ab = GameManager.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == axabit);
            if (ab.eVALUTYPE == ABILITY.EABILITYTYPE.BUFF_TURN)
            {
                BuffTurnValue += ab.VALUE;
            }
        }


        return BuffTurnValue;

    }
    /// <summary>
    /// 能力による継続ターン延長を取得.
    /// </summary>
    public int GetAbilityDebuffTurn(CHAR.CharaData charaData)
    {

        // Does the same as GetAbilityBuffTurn but for DEBUFF_TURN abilities. It has no null guard,
        // so charaData must be non-null.
        int DeBuffTurnValue = 0;

        //ラクリマからアビリティ取得
        foreach (ABILITY.EABILITID axabit in charaData.PlayerData.currentLacryma.AbilityIds)
        {
            var ab = GameManager.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == axabit);
            if (ab.eVALUTYPE == ABILITY.EABILITYTYPE.DEBUFF_TURN)
            {
                DeBuffTurnValue += ab.VALUE;
            }
        }

        return DeBuffTurnValue;

    }
    /// <summary>
    /// バトル開始SE
    /// </summary>
    public void StartBattleSE( float wait = 0.5f)
    {
        // Starts three sound effects at once, all with the same arguments.
        AudioManager.Ins.PlaySE(AUDIO.ESE.se_adv_zoomin , false , 0 , 1f);
        AudioManager.Ins.PlaySE(AUDIO.ESE.se_btl_guard , false , 0 , 1f);
        AudioManager.Ins.PlaySE(AUDIO.ESE.se_btl_wind , false , 0 , 1f);
    }


    /// <summary>
    /// Builds one name board. Its content and vertical offset depend on eNAMEBOARDTYPE, and the
    /// side (LEFT or RIGHT) sets its base position. With add set to false, existing boards are
    /// removed first; with add set to true, several boards can stay on screen together.
    /// </summary>
    public void SetNameBoard(CHAR.ECHARAID eCHARAID , ENAMEBOARD eNAMEBOARD, ENEMY.EENEMYID eENEMYID = ENEMY.EENEMYID.EN_ID000, ENAMEBOARDTYPE eNAMEBOARDTYPE = ENAMEBOARDTYPE.CHARA , float fadeduration = 0f , float adjustY = 0f , bool add = false , bool guildteam = false , string msgA = "", string msgB = "")
    {

        UnityEngine.Debug.Log("=> Call SetNameBoard " +eNAMEBOARD);
        if(!add)
        {
            // With no arguments, this call binds to the parameterless AwayNameBoard overload,
            // which destroys the old boards at once rather than fading them.
            AwayNameBoard();
            _nameBoards = new List<GameObject>();
        }
        //他の画面と干渉しないようにここのキャンバス配下にする
        var nameboard = Instantiate(_nameBoardPrefab);
        // The board is registered before it is set up, so a later AwayNameBoard call removes it
        // even if it was added with add set to true.
        _nameBoards.Add(nameboard); 

        nameboard.transform.SetParent(GameManager.Ins.GetSubCanvas().transform);

        // Only RIGHT and LEFT set a position. Any other value keeps the position the board had
        // after SetParent.
        switch (eNAMEBOARD)
        {
            case ENAMEBOARD.RIGHT:
                nameboard.transform.localPosition = GameManager.Ins.systemVariableMaster.ScreenCharaSelect.NameBoardPosR;
                break;
            case ENAMEBOARD.LEFT:
                nameboard.transform.localPosition = GameManager.Ins.systemVariableMaster.ScreenCharaSelect.NameBoardPosL;
                break;
        }

        var ndbdata = new NameBoard_In();

        ndbdata.FadeDuration = fadeduration;
        ndbdata.eNAMEBOARDTYPE = eNAMEBOARDTYPE;

        switch (eNAMEBOARDTYPE)
        {
            case ENAMEBOARDTYPE.CHARA:
                var chara = GameManager.Ins.charaMaster.Charas.Find(c => c.ID == eCHARAID);
                var guild = GameManager.Ins.guildMaster.Guilds.Find(g => g.ID == chara.GUILDID);
                // The string keys are the prefix enum's name followed by the character enum's
                // name, so each character needs its own localized entries.
                ndbdata.Name = GetString(COMDATA.ESTRINGTABLE.INPUT , COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_CHARA_FULLNAME_.ToString() + eCHARAID.ToString());
                ndbdata.Aka_Guild = GetString(COMDATA.ESTRINGTABLE.INPUT , COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_CHARA_MAGIC_.ToString() + eCHARAID.ToString());
                ndbdata.Type = GetString(COMDATA.ESTRINGTABLE.INPUT , COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_CHARA_TYPE_.ToString() + eCHARAID.ToString());
                ndbdata.Icon = guild.ICON;
                break;
            case ENAMEBOARDTYPE.CUTCHARA:
                var cutchara = GameManager.Ins.charaMaster.Charas.Find(c => c.ID == eCHARAID);
                var cutguild = GameManager.Ins.guildMaster.Guilds.Find(g => g.ID == cutchara.GUILDID);
                ndbdata.Name = GetString(COMDATA.ESTRINGTABLE.INPUT , COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_CHARA_FULLNAME_.ToString() + eCHARAID.ToString());

                var ajoin = new StringConv();
                ajoin.format = GetString(COMDATA.ESTRINGTABLE.INPUT , COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_JOINGUILD.ToString());

                ndbdata.Aka_Guild = GetString(COMDATA.ESTRINGTABLE.INPUT , COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_CHARA_MAGIC_.ToString() + eCHARAID.ToString());

                ajoin.VALUE = GetString_N(COMDATA.ESTRINGTABLE.INPUT , cutchara.GUILDID.ToString());


                // For the listed characters the Type line stays blank. For everyone else, the
                // formatted guild-join text fills Aka_Guild if the magic line is empty, and
                // otherwise goes into Type.
                switch (eCHARAID)
                {
                    case CHAR.ECHARAID.CH_Auther:
                    case CHAR.ECHARAID.CH_Happy:
                    case CHAR.ECHARAID.CH_Charles:
                    case CHAR.ECHARAID.CH_Lector:
                    case CHAR.ECHARAID.CH_Frosch:
                    case CHAR.ECHARAID.CH_Panther:
                    case CHAR.ECHARAID.CH_Labi:
                    case CHAR.ECHARAID.CH_Haru:
                        ndbdata.Type = "";
                        break;

                    default:

                        if(ndbdata.Aka_Guild == "") 
                        {
                            ndbdata.Aka_Guild = StringFormattingConv(ajoin); 
                        }
                        else
                        {
                            ndbdata.Type = StringFormattingConv(ajoin); 
                        }
                        break;
                } 

                // A guild-team board overrides the earlier choices: the team label goes on top,
                // the guild name becomes Name, and Type is cleared.
                if (guildteam)
                {
                    ndbdata.Aka_Guild = GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TEAM);
                    ndbdata.Name = GetString_N(COMDATA.ESTRINGTABLE.INPUT, cutchara.GUILDID.ToString());
                    ndbdata.Type = "";
                }

                ndbdata.Icon = cutguild.ICON;

                // Shifts the board by adjustY. The two-argument Vector3 constructor sets z to 0.
                nameboard.transform.localPosition = new UnityEngine.Vector3(
                    nameboard.transform.localPosition.x,
                    nameboard.transform.localPosition.y + adjustY
                );

                break;
            case ENAMEBOARDTYPE.ENEMY:
                // The enemy name is looked up by the enemy ID's name. If the description is empty,
                // the guardian text is used instead.
                var enemy = GameManager.Ins.enemyMaster.ENEMYs.Find(c => c.ID == eENEMYID);
                ndbdata.Name = GetString_N(COMDATA.ESTRINGTABLE.INPUT, enemy.ID.ToString() );
                ndbdata.Aka_Guild = GetString(COMDATA.ESTRINGTABLE.INPUT , COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_ENEMY_DESC_.ToString() + eENEMYID.ToString());
                if (ndbdata.Aka_Guild == "")
                {
                    ndbdata.Aka_Guild = GetString(COMDATA.ESTRINGTABLE.INPUT , COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_GUARDIAN.ToString());
                }
                ndbdata.Type = "";
                ndbdata.Icon = GameManager.Ins.systemVariableMaster.SystemImage.ImageNameBoard_Enemy;

                // Enemy and message boards are raised by a fixed 160 units from their side
                // position. adjustY does not apply to them.
                nameboard.transform.localPosition = new UnityEngine.Vector3(
                    nameboard.transform.localPosition.x,
                    nameboard.transform.localPosition.y + 160
                );

                break;
            case ENAMEBOARDTYPE.MESSAGE:
                // msgA fills the upper Aka_Guild line and msgB fills the Name line.
                ndbdata.Aka_Guild = msgA;
                ndbdata.Name = msgB;
                ndbdata.Type = "";
                ndbdata.Icon = GameManager.Ins.systemVariableMaster.SystemImage.ImageNameBoard_Rest;

                nameboard.transform.localPosition = new UnityEngine.Vector3(
                    nameboard.transform.localPosition.x,
                    nameboard.transform.localPosition.y + 160
                );

                break;
        }

            // The side is stored last, just before NameBoardManager.Set receives the fully filled
            // data.
            ndbdata.eNAMEBOARD = eNAMEBOARD;
        nameboard.GetComponent<NameBoardManager>().Set(ndbdata);

    }

    /// <summary>
    /// Destroys every board still alive and starts a fresh list. Boards that were already destroyed
    /// compare equal to null under Unity's equality and are skipped.
    /// </summary>
    public void AwayNameBoard()
    {
        UnityEngine.Debug.Log("=> Call AwayNameBoard");
        _nameBoards.ForEach( nb => 
            {
                if ( nb != null )
                {
                    Destroy(nb);
                }
            }
        );

        _nameBoards.Clear();
        _nameBoards = new List<GameObject>();
    }
    /// <summary>
    /// Fades each board out through its own SelfDestruct coroutine instead of destroying it at
    /// once. The list is replaced right away, so boards that are still fading are no longer
    /// tracked.
    /// </summary>
    public void AwayNameBoard(float fadeduration = 0.25f)
    {
        UnityEngine.Debug.Log("=> Call AwayNameBoard " + fadeduration);
        _nameBoards.ForEach( nb => 
            {
                StartCoroutine(nb.GetComponent<NameBoardManager>().SelfDestruct(fadeduration));
            }
        );

        _nameBoards = new List<GameObject>();
    }


    public void CutinText(SYS.ECUTINTEXTTIMING eCUTINTEXTTIMING)
    {
        // Looks up the cut-in settings for this timing. If no entry exists, nothing is created.
        var cp = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemPrm.CutinPrms.Find(c => c.eCUTINTEXTTIMING == eCUTINTEXTTIMING);
        if (cp == null) return;

        var cti = cp.cutInText;

        // Uses GameManager's general cut-in prefab and sub canvas rather than _canvasSub, and the
        // instance is not stored in cutinobj.
        var cip = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.CutinText);
        cip.transform.SetParent(SingletonMonoBehaviour<GameManager>.Ins.GetSubCanvas().transform);
        cip.transform.localPosition = UnityEngine.Vector3.zero;
        cip.GetComponent<CutInTextManager>().SetStart(cti);
    }
    /// <summary>
    /// 装備継続スキル
    /// </summary>
    public bool CheckEventSkill(CHAR.CharaData charaData)
    {
        // Returns true if at least one ability in the current lacryma has EVENT_SKILL set. An
        // empty ability list gives false.
        bool have = false;

        int count = 0;

        foreach (var a in charaData.PlayerData.currentLacryma.AbilityIds)
        {
            if (GameManager.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == a).EVENT_SKILL)
            {
                count++;
            }
        }
        if (count > 0)
        {
            have = true;
        }

        return have;
    }
    /// <summary>
    /// 装備継続スキル
    /// </summary>
    public bool CheckPoisonSkill(CHAR.CharaData charaData)
    {
        // Returns true if the current lacryma's ability list contains AB_MAGE_Cobra at least once.
        bool have = false;

        int count = 0;

        foreach (var a in charaData.PlayerData.currentLacryma.AbilityIds)
        {
            if(a == ABILITY.EABILITID.AB_MAGE_Cobra )
            {
                count++;
            }
        }
        if (count > 0)
        {
            have = true;
        }

        return have;
    }
    public bool CheckDeckBonus(CHAR.CharaData charadata)
    {

        // Returns true if any of the character's deck bonuses has a CardCount no higher than the
        // number of magic cards in the current lacryma. For example, thresholds of 10 and 20 with
        // 12 cards give true, and no bonuses at all give false.
        var chara = GameManager.Ins.charaMaster.Charas.Find(c => c.ID == charadata.PlayerData.eCHARAID);
        var dbvalues = chara.DECKBONUSs;

        bool find = false;

        foreach (var v in dbvalues)
        {
            if (v.CardCount <= charadata.PlayerData.currentLacryma.MagicList.Count)
            {
                //スキルが存在
                find = true;
            }
        }

        return find;
    }
    public int GetReloadHPCost(CHAR.CharaData charaData)
    {
        // The cost is a fraction of Hp. RELOAD deck bonuses that the card count unlocks and
        // RELOAD_DOWN buffs both subtract from it.
        float hpcost = GameManager.Ins.systemVariableMaster.SystemPrm.ReloadHpCost;

        //コスト削減判定
        var chara = GameManager.Ins.charaMaster.Charas.Find(c => c.ID == charaData.PlayerData.eCHARAID);
        var dbvalues = chara.DECKBONUSs;

        foreach (var v in dbvalues)
        {
            //個数チェック
            if (v.CardCount <= charaData.PlayerData.currentLacryma.MagicList.Count)
            {
                var dbdata = GameManager.Ins.deckBonusMaster.DBs.Find(de => de.ID == v.eDECKBONUSID);
                if (dbdata.TYPE == DECK.EDECKBONUSTYPE.RELOAD)
                {
                    hpcost = hpcost - dbdata.VALUE;
                }
            }
        }
        //リロードデバフ
        if (charaData.BuffDEBuffs.Count > 0)
        {
            foreach (var buff in charaData.BuffDEBuffs)
            {
                var data = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(bd => bd.ID == buff.ID);
                // A RELOAD_ZERO buff returns 0 as soon as it is reached, whatever was subtracted
                // before.
                if (data.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.RELOAD_ZERO)
                {
                    return 0;
                }
                else if (data.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.RELOAD_DOWN)
                {
                    hpcost -= buff.Value;
                }
            }
        }

        // A negative fraction gives 0. Otherwise, for example, a base of 0.2 minus a 0.05 bonus
        // minus a 0.1 down leaves 0.05, and with Hp 300 the cost is 15.
        if (hpcost < 0)
        {
            return 0;
        }

        // Mathf.RoundToInt rounds a value exactly halfway between two integers to the even one, so
        // 12.5 becomes 12.
        return UnityEngine.Mathf.RoundToInt(charaData.Hp * hpcost);

    }
    /// <summary>
    /// Follows the same steps as GetReloadHPCost, but starts from the caller's cost fraction
    /// instead of ReloadHpCost.
    /// </summary>
    public int GetBurstCost(CHAR.CharaData charaData , float cost)
    {

        //コスト削減判定
        var chara = GameManager.Ins.charaMaster.Charas.Find(c => c.ID == charaData.PlayerData.eCHARAID);
        var dbvalues = chara.DECKBONUSs;

        foreach (var v in dbvalues)
        {
            //個数
            if (v.CardCount <= charaData.PlayerData.currentLacryma.MagicList.Count)
            {
                var dbdata = GameManager.Ins.deckBonusMaster.DBs.Find(de => de.ID == v.eDECKBONUSID);
                if (dbdata.TYPE == DECK.EDECKBONUSTYPE.RELOAD)
                {
                    // Here a RELOAD deck bonus subtracts its VALUE from the cost, the same way as
                    // for the reload cost.
                    cost = cost - dbdata.VALUE;
                }
            }
        }
        //リロードデバフ
        if (charaData.BuffDEBuffs.Count > 0)
        {
            foreach (var buff in charaData.BuffDEBuffs)
            {
                var data = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(bd => bd.ID == buff.ID);
                if (data.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.RELOAD_ZERO)
                {
                    return 0;
                }
                else if (data.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.RELOAD_DOWN)
                {
                    // RELOAD_DOWN also subtracts buff.Value after any deck bonus: cost 0.4 with
                    // a 0.05 bonus and a 0.1 down gives 0.4 - 0.05 - 0.1 = 0.25.
                    cost -= buff.Value;
                }
            }
        }

        // A cost pushed below 0 by the reductions gives 0 instead of a negative HP cost.
        if (cost < 0)
        {
            return 0;
        }

        return UnityEngine.Mathf.RoundToInt(charaData.Hp * cost);

    }

    /// <summary>
    /// 能力による鎖効果アップ
    /// </summary>
    public int CalcChainUp(int defaultChain, CHAR.CharaData charaData)
    {
        // Enemy characters return the default unchanged, so neither ability boosts nor debuffs
        // apply to them.
        int chains = defaultChain;


        if (charaData.eCHARATYPE == COMDATA.ECHARATYPE.ENEMY) return chains;

        // A chain of 0 skips the ability boost. The debuff step also adds RoundToInt(0 * value),
        // which is 0, so the result stays 0.
        if (chains != 0)
        {

            foreach (var abi in charaData.PlayerData.currentLacryma.AbilityIds)
            {
                if (GameManager.Ins.abilityMaster.ABILITIES.Find(abm => abm.ID == abi).eVALUTYPE == ABILITY.EABILITYTYPE.CHAIN_PILE_BOOST)
                {
                    // Each CHAIN_PILE_BOOST ability adds the current deck size once. Two such
                    // abilities with a 10-card deck add 20.
                    chains += charaData.PlayerData.CurrentDeck.Count();
                }
            }
        }
        //デバフ
        if (charaData.BuffDEBuffs.Count > 0)
        {
            foreach (var buff in charaData.BuffDEBuffs)
            {
                var dddata = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(bd => bd.ID == buff.ID);
                if (dddata.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.CHAINFX)
                {
                    // CHAINFX scales the original defaultChain, not the boosted count. For
                    // example, default 3, deck 10 and one boost give 13, and a 0.5 CHAINFX then
                    // adds RoundToInt(1.5), which is 2, for 15.
                    chains += UnityEngine.Mathf.RoundToInt(defaultChain * buff.Value);
                }
            }

        }

        return chains;
    }
    public float CalcCriticalUp(float defaultrate, CHAR.CharaData charaData)
    {
        // Every CRITICALFX buff adds its Value directly to the rate. Several buffs stack, and
        // nothing caps the total.
        float rate = defaultrate;
        //デバフ
        if (charaData.BuffDEBuffs.Count > 0)
        {
            foreach (var buff in charaData.BuffDEBuffs)
            {
                var dddata = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(bd => bd.ID == buff.ID);
                if (dddata.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.CRITICALFX)
                {
                    rate += buff.Value;
                }
            }
        }
        return rate;
    }

    /// <summary>
    /// アミュレットスキルコストダウン
    /// </summary>
    public int GetAmuletSkill_CostDownValue()
    {
        // Adds up every SKILL_COST value across all equipped amulets in the save data. An empty
        // amulet list gives 0.
        int value = 0;

        var amcurrent = GameManager.Ins.GetSaveData().currentAmulet;

        foreach (var a in amcurrent)
        {

            var ami = GameManager.Ins.amuletMaster.Amulets.Find(am => am.ID == a.eAMULETID);

            foreach (var av in ami.AMULETVALUES)
            {
                if (av.eAMULETYTYPE == AMULET.EAMULETYTYPE.SKILL_COST)
                {
                    value += av.VALUE;
                }
            }
        }

        return value;
    }

    /// <summary>
    /// Derives an enhance value from the magic's MP cost. Costs 0 and 1 give 2. Cost 2 gives 4, or
    /// 3 if RANGE is set. Cost 3 and any other cost, including negative ones, give 8, or 6 if RANGE
    /// is set.
    /// </summary>
    public int GetEnhanceValue(MAGIC.EMAGICID A){

        int r = 0;

        var mg = GameManager.Ins.magicMaster.MAGICs.Find(MA => MA.ID == A);

        switch (mg.MPCOST)
        {
            case 0:
            case 1:
                r = 2;
                break;
            case 2:
                r = 4;
                if (mg.RANGE) r = r - 1;
                break;
            case 3:
                r = 8;
                if (mg.RANGE) r = r - 2;
                break;
            default:
                r = 8;
                if (mg.RANGE) r = r - 2;
                break;
        }

        // DAMAGE_BY_MP_VALUE magic always gives 8, overriding the MP-cost result, so a cost-1
        // magic of that kind also gets 8.
        if (mg.EMAGIC_POWER_CALC_KIND == MAGIC.EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE) r = 8;


        return r;
    }



}
