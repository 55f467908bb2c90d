/*
 * Chooses and shows at most one tip board per call, hides it again, works out a magic's maximum
 * grade, and splits strings marked with caret pairs. ShowTips either takes a direct key or filters
 * the master tip list against the options, the quest, the turn, the party, the enemies and the
 * OnceTipsd list, then creates a board under a given parent and slides it into view. ShowTips and
 * AwayTips share OnceTipsd, _tipsdFloor, _tipsboard and _tipsTweener: ShowTips fills the first
 * three, and AwayTips kills the tween and fades or destroys the board. MaxGrade builds a grade
 * from magic master data and lacryma abilities. GetStringRegex and GetStringRegexMain return the
 * caret-wrapped parts and the remaining text of a string.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text.RegularExpressions;

using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


using UnityEngine.AddressableAssets;
using UniRx;

public partial class UtilityManager : SingletonMonoBehaviour<UtilityManager>
{
	public void ShowTips(GameObject parentobj , COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY directkey = COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_EVALUTYPEs_NONE)
	{
		// Any of these guards ends the call before any state changes: the tips option is off, a
		// tutorial is running, the help screen is open, or the quest is the abyss or boss rush.
		if (SingletonMonoBehaviour<GameManager>.Ins.GetSystemSaveData().optionData.Tips == false) { return; }
		if (IsTutorial()) { return; }
		if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenHelp() != null) { return; }
		SaveData saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
		if (saveData.currentDungeon.qUESTID == QUEST.EQUESTID.QS_ABYSS) { return; }
		if (saveData.currentDungeon.qUESTID == QUEST.EQUESTID.QS_BOSSRUSH) { return; }

		List<COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY> tips = new List<COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY>();

		if (directkey != COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_EVALUTYPEs_NONE)
		{
			// A direct key that is already in OnceTipsd is never shown twice, so the call returns
			// with nothing created.
			if (OnceTipsd.FindIndex(o => o == directkey) != -1)
			{
				return;
			}
		}
		else
		{
			// Each master entry is tested in master order. Every tip that passes all filters is
			// collected, but only the first one is shown.
			foreach (SYS.TipsData tipsData in SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.tIPS.tipsDatas)
			{
				// While a battle screen exists, TIPS_16 and TIPS_17 are always dropped.
				if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenBattle() != null)
				{
					if (tipsData.KEY == COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_16 || tipsData.KEY == COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_17)
					{
						continue;
					}
				}

				// Only tips not yet in OnceTipsd are considered.
				if (OnceTipsd.FindIndex(o => o == tipsData.KEY) == -1)
				{
					if (tipsData.KEY == COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_07)
					{
						if(SingletonMonoBehaviour<BattleManager>.Ins.TutorialFirstMagicChainSignFlg == false)
						{
							continue;
						}
					}
					// TIPS_08, TIPS_09 and TIPS_30 qualify only on turn 1 and only while
					// _tipsdFloor is false. This method sets _tipsdFloor to true whenever it shows
					// a board.
					if (tipsData.KEY == COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_08 || tipsData.KEY == COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_09 || tipsData.KEY == COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_30)
					{
						if(saveData.tmpBattleData.TurnCount != 1 || _tipsdFloor == true)
						{
							continue;
						}
					}

					// Inside this switch, continue moves on to the next tip and break only leaves
					// the switch. Labyrinth quests allow every tip except TIPS_08. Gate and deep
					// labyrinth allow only TIPS_08. Any other quest rejects every tip.
					switch (saveData.currentDungeon.qUESTID)
					{
						case QUEST.EQUESTID.QS_LABYRINTH:
						case QUEST.EQUESTID.QS_LABYRINTH_EN:
							{
								if (tipsData.KEY == COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_08)
								{
									continue;
								}
								break;
							}
						case QUEST.EQUESTID.QS_GATE:
						case QUEST.EQUESTID.QS_DEEP_LABYRINTH:
							{
								if (tipsData.KEY != COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_08)
								{
									continue;
								}
								break;
							}
						default:
							continue;
					}

					// Tips 20 to 29 each need one specific character in the first party slot
					// (charaDatas[0]) and the current floor to be 1.
					switch (tipsData.KEY)
					{
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_20:
							{
								if (saveData.charaDatas[0].PlayerData.eCHARAID != CHAR.ECHARAID.CH_Natsu){ continue; }
								if (saveData.currentDungeon.CurrentFloor != 1) { continue; }
							}
							break;
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_21:
							{
								if (saveData.charaDatas[0].PlayerData.eCHARAID != CHAR.ECHARAID.CH_Lucy){ continue; }
								if (saveData.currentDungeon.CurrentFloor != 1) { continue; }
							}
							break;
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_22:
							{
								if (saveData.charaDatas[0].PlayerData.eCHARAID != CHAR.ECHARAID.CH_Gray){ continue; }
								if (saveData.currentDungeon.CurrentFloor != 1) { continue; }
							}
							break;
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_23:
							{
								if (saveData.charaDatas[0].PlayerData.eCHARAID != CHAR.ECHARAID.CH_Erza){ continue; }
								if (saveData.currentDungeon.CurrentFloor != 1) { continue; }
							}
							break;
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_24:
							{
								if (saveData.charaDatas[0].PlayerData.eCHARAID != CHAR.ECHARAID.CH_Wendy){ continue; }
								if (saveData.currentDungeon.CurrentFloor != 1) { continue; }
							}
							break;
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_25:
							{
								if (saveData.charaDatas[0].PlayerData.eCHARAID != CHAR.ECHARAID.CH_Gajil){ continue; }
								if (saveData.currentDungeon.CurrentFloor != 1) { continue; }
							}
							break;
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_26:
							{
								if (saveData.charaDatas[0].PlayerData.eCHARAID != CHAR.ECHARAID.CH_Jubia){ continue; }
								if (saveData.currentDungeon.CurrentFloor != 1) { continue; }
							}
							break;
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_27:
							{
								if (saveData.charaDatas[0].PlayerData.eCHARAID != CHAR.ECHARAID.CH_Mirajane){ continue; }
								if (saveData.currentDungeon.CurrentFloor != 1) { continue; }
							}
							break;
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_28:
							{
								if (saveData.charaDatas[0].PlayerData.eCHARAID != CHAR.ECHARAID.CH_Laxus){ continue; }
								if (saveData.currentDungeon.CurrentFloor != 1) { continue; }
							}
							break;
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_29:
							{
								if (saveData.charaDatas[0].PlayerData.eCHARAID != CHAR.ECHARAID.CH_Gildarts){ continue; }
								if (saveData.currentDungeon.CurrentFloor != 1) { continue; }
							}
							break;
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_05:
							{
								// The item tip needs the save data to hold at least one item. A
								// null or empty list skips it.
								if (SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().itemDatas == null || SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().itemDatas.Count == 0)
								{
									Debug.Log("★★アイテムをもっていないのでアイテムTIPSはスルー"); continue;
								}
							}
							break;
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_06:
							{
								// The tip is skipped when BCHARENEMYs holds exactly one object,
								// whether that enemy is alive or dead.
								if (1 == SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs.Count)
								{
									continue;
								}
							}
							break;
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_07:
							{
								if (!SingletonMonoBehaviour<BattleManager>.Ins.TutorialFirstMagicChainSignFlg)
								{
									continue;
								}
							}
							break;
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_08:
							{
								// The unison chain tip needs more than one party member.
								if (SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().charaDatas.Count == 1)
								{
									Debug.Log("★★一人しかいないのでユニゾンチェインTIPSはスルー"); continue;
								}
							}
							break;
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_10:
							{
								bool isSpAttack = false;
								// TIPS_10 qualifies only if some living enemy's master entry has a
								// non-empty START_BUFFDEBUFF list.
								foreach (GameObject go in SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs)
								{
									if (go.GetComponent<AM.BattleActionManager>().charaData.DeathFlg == false)
									{
										ENEMY.Enemy p = SingletonMonoBehaviour<GameManager>.Ins.enemyMaster.ENEMYs.Find(em => em.ID == go.GetComponent<AM.BattleActionManager>().charaData.enemyData.eENEMYID);
										if (p.START_BUFFDEBUFF != null && p.START_BUFFDEBUFF.Count > 0)
										{
											isSpAttack = true;
											break;
										}
									}
								}
								if (isSpAttack == false)
								{
									Debug.Log("★★ボスではないので魔物の特殊行動TIPSはスルー"); continue;
								}
							}
							break;
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_11:
							{
								// TIPS_11 needs the battle timing to be MYCHARADO or ENEMYDO and a
								// living enemy to hold an SP_ATTACK_CHARGE buff. Any other timing
								// skips it.
								if (SingletonMonoBehaviour<BattleManager>.Ins.GetTiming() == SYS.ECUTINTEXTTIMING.MYCHARADO || SingletonMonoBehaviour<BattleManager>.Ins.GetTiming() == SYS.ECUTINTEXTTIMING.ENEMYDO)
								{
									bool isSpAttack = false;

									foreach (GameObject go in SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs)
									{

										if (go.GetComponent<AM.BattleActionManager>().charaData.DeathFlg == false)
										{
											foreach (COMDATA.BUFFDEBUFF bufdebuf in go.GetComponent<AM.BattleActionManager>().charaData.BuffDEBuffs)
											{
												if (bufdebuf.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.SP_ATTACK_CHARGE)
												{
													isSpAttack = true;
												}
												if (isSpAttack) { break; }
											}
											if (isSpAttack) { break; }
										}
										if (isSpAttack) { break; }
									}
									if (isSpAttack == false) { continue; }
								}
								else
								{
									Debug.Log("★★ボスではないので魔物の特殊行動TIPSはスルー"); continue;
								}
							}
							break;
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_12:
							{
								// Same test as TIPS_11, but it looks for an SP_COUNTERATTACK buff.
								if (SingletonMonoBehaviour<BattleManager>.Ins.GetTiming() == SYS.ECUTINTEXTTIMING.MYCHARADO || SingletonMonoBehaviour<BattleManager>.Ins.GetTiming() == SYS.ECUTINTEXTTIMING.ENEMYDO)
								{
									bool isSpAttack = false;

									foreach (GameObject go in SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs)
									{
										if (go.GetComponent<AM.BattleActionManager>().charaData.DeathFlg == false)
										{
											foreach (COMDATA.BUFFDEBUFF bufdebuf in go.GetComponent<AM.BattleActionManager>().charaData.BuffDEBuffs)
											{
												if (bufdebuf.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.SP_COUNTERATTACK)
												{
													isSpAttack = true;
												}
												if (isSpAttack) { break; }
											}
											if (isSpAttack) { break; }
										}

									}
									if (isSpAttack == false) { continue; }
								}
								else
								{
									Debug.Log("★★ボスではないので魔物の特殊行動TIPSはスルー"); continue;
								}
							}
							break;
						case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_01:
							{
								// The device name is matched case-insensitively, so names such as
								// "keyboard" or "Keyboard&Mouse" both skip the long-press card
								// tip.
								if (SingletonMonoBehaviour<GameControllerIconsManager>.Ins.GetDevice().Contains("Keyboard", StringComparison.OrdinalIgnoreCase))
								{
									Debug.Log("★★キーボード操作なのでカード長押しTIPSはスルー"); continue;
								}
							}
							break;
					}
					tips.Add(tipsData.KEY);
				}
			}
		}

		// endY is the local Y the board slides to from 1200. It is 170 for filtered tips, 189 for
		// a direct key and 203 for TIPS_31.
		float endY = 170;

		if (directkey != COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_EVALUTYPEs_NONE)
		{
			// A direct key replaces the list. It is added to OnceTipsd here and again below, so
			// the list can hold duplicates, which does no harm because lookups only test whether a
			// key is present.
			tips.Clear();
			tips.Add(directkey);
			endY = 189;
			OnceTipsd.Add(directkey);
		}

		// When no tip qualified, nothing is created and _tipsdFloor stays as it was.
		if (tips.Count == 0) { return; }

		// The first qualifying tip in master order wins. The others can still show on later calls.
		COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY key = tips[0];

		// Showing TIPS_07 clears the flag that TIPS_07 itself requires.
		if(key == COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_07)
		{
			SingletonMonoBehaviour<BattleManager>.Ins.TutorialFirstMagicChainSignFlg = false;
		}

		OnceTipsd.Add(key);

		// Showing TIPS_08, TIPS_09 or TIPS_30 also marks TIPS_03 as shown, so the filter above
		// will drop TIPS_03 from then on.
		if (key == COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_08 || key == COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_09 || key == COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_30)
		{
			OnceTipsd.Add(COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_03);
		}

		// Once any board is shown, TIPS_08, TIPS_09 and TIPS_30 stop qualifying on later calls.
		_tipsdFloor = true;

		// TIPS_31 uses the mini prefab and a Y of 203, even when it came in as a direct key.
		if(key == COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_31)
		{
			endY = 203;
			_tipsboard = GameObject.Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.TipsBoardMini);
		}
		else 
		{
			_tipsboard = GameObject.Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.TipsBoard);
		}

		// The board is parented first, then placed at local (0, 1200) above the view, and it
		// slides down to endY at the end of the method.
		_tipsboard.transform.SetParent(parentobj.transform);
		_tipsboard.transform.localPosition = new Vector3(0, 1200);

		TBOARD.TipsBoardManager_In tipsBoardDatas = new TBOARD.TipsBoardManager_In();

		GetString(COMDATA.ESTRINGTABLE.INPUT, key.ToString());

		// Both strings come from the INPUT table. For SYSTEM_TIPS_05, the title key is
		// "SYSTEM_TIPS_05" and the description key is "SYSTEM_TIPS_05_DESC".
		tipsBoardDatas.Title = GetString(COMDATA.ESTRINGTABLE.INPUT, key.ToString());
		tipsBoardDatas.Desc = GetString(COMDATA.ESTRINGTABLE.INPUT, key.ToString() + "_DESC");

		// Only the character tips 20 to 29 get a face image, taken from that character's master
		// entry.
		switch (key)
		{
			case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_20:
				tipsBoardDatas.face = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == CHAR.ECHARAID.CH_Natsu).IMGFACE;
				break;
			case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_21:
				tipsBoardDatas.face = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == CHAR.ECHARAID.CH_Lucy).IMGFACE;
				break;
			case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_22:
				tipsBoardDatas.face = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == CHAR.ECHARAID.CH_Gray).IMGFACE;
				break;
			case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_23:
				tipsBoardDatas.face = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == CHAR.ECHARAID.CH_Erza).IMGFACE;
				break;
			case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_24:
				tipsBoardDatas.face = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == CHAR.ECHARAID.CH_Wendy).IMGFACE;
				break;
			case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_25:
				tipsBoardDatas.face = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == CHAR.ECHARAID.CH_Gajil).IMGFACE;
				break;
			case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_26:
				tipsBoardDatas.face = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == CHAR.ECHARAID.CH_Jubia).IMGFACE;
				break;
			case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_27:
				tipsBoardDatas.face = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == CHAR.ECHARAID.CH_Mirajane).IMGFACE;
				break;
			case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_28:
				tipsBoardDatas.face = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == CHAR.ECHARAID.CH_Laxus).IMGFACE;
				break;
			case COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_29:
				tipsBoardDatas.face = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == CHAR.ECHARAID.CH_Gildarts).IMGFACE;
				break;
		}

		// The references are copied from the master tip entry whose KEY matches, so a direct key
		// needs a matching entry in that master list.
		foreach (SYS.TipsRef tipsRef in SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.tIPS.tipsDatas.Find(t => t.KEY == key).TipsRefs)
		{
			tipsBoardDatas.tipsRefs.Add(tipsRef);
		}

		// After Init, the board fades from alpha 0 to 1 over 0.3 seconds and slides to endY over
		// 0.4 seconds with OutCirc easing. Neither tween is stored in _tipsTweener.
		_tipsboard.GetComponent<TBOARD.TipsBoardManager>().Init(tipsBoardDatas);
		_tipsboard.GetComponent<CanvasGroup>().alpha = 0;
		_tipsboard.GetComponent<CanvasGroup>().DOFade(1, 0.3f);
		_tipsboard.transform.DOLocalMoveY(endY, 0.4f).SetEase(Ease.OutCirc);
	}

	/// <summary>
	/// The base grade is MPCOST * 2 plus the RARITY enum value, so MPCOST 3 with rarity value 2
	/// gives 8. A magic missing from the master gives 0.
	/// </summary>
	public int MaxGrade(MAGIC.EMAGICID eMAGICID, CHAR.CharaData charaData = null , bool ex = false)
	{
		int result = 0;

		MAGIC.Magic magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == eMAGICID);

		if (magic != null)
		{
			result = magic.MPCOST * 2;

				result += (int) magic.RARITY;

			// MAGE element magic is reset to 0, except MG_Whitemoon.
			if (magic.ELEMENT == COMDATA.EELEMENT.MAGE && magic.ID != MAGIC.EMAGICID.MG_Whitemoon) { result = 0; }


			// A positive acquisition limit overrides the result with limit - 1, even for MAGE
			// magic. A limit of 3 gives 2.
			if(magic.ACQUISITION_LIMIT_NUM > 0) { result = magic.ACQUISITION_LIMIT_NUM - 1; }

			
			// The listed magic IDs are forced to 0 and MG_MJ_SATAN_SOUL to 2, overriding both
			// rules above.
			switch(magic.ID)
			{
				case MAGIC.EMAGICID.MG_RaienryuNoHoko_1:
				case MAGIC.EMAGICID.MG_RaienryuNoGekitetsu_1:
				case MAGIC.EMAGICID.MG_GurenBakuraijin_1:
				case MAGIC.EMAGICID.MG_EnryuouNoHouken_1:
				case MAGIC.EMAGICID.MG_EnryuouNoHoko_1:
				case MAGIC.EMAGICID.MG_Tenwa_Pentagramsword:
				case MAGIC.EMAGICID.MG_MJ_DARKNES_STREAM:
				case MAGIC.EMAGICID.MG_MJ_SOUL_INSTICTER:
				case MAGIC.EMAGICID.MG_MJ_EVIL_RUSH:
				case MAGIC.EMAGICID.MG_MJ_EVIL_EXPLOSION:
				case MAGIC.EMAGICID.MG_MJ_EVIL_SATAN_BLAST:
				case MAGIC.EMAGICID.MG_MJ_MACRO_ELFMAN:
				case MAGIC.EMAGICID.MG_GJ_TETURYUEI_HOKO:
				case MAGIC.EMAGICID.MG_GJ_KORYUKEN:
				case MAGIC.EMAGICID.MG_LX_BIG_X_FOMATION:
				case MAGIC.EMAGICID.MG_LX_BIG_LINEFOMATION:
				case MAGIC.EMAGICID.MG_LX_BIG_BARIONFOMATION:
					result = 0;
					break;
				case MAGIC.EMAGICID.MG_MJ_SATAN_SOUL:
					result = 2;
					break;
				default:


					break;
			}
		}

		// Ability bonuses apply only to a non-zero grade when charaData is given. Every
		// UPGLADE_PLUS ability on the current lacryma adds its VALUE, so a base of 2 with two +1
		// abilities gives 4.
		if(result != 0 && charaData != null)
		{
			foreach(ABILITY.EABILITID eABILITID in charaData.PlayerData.currentLacryma.AbilityIds)
			{
				ABILITY.Ability ability = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(abm => abm.ID == eABILITID);
				if(ability.eVALUTYPE == ABILITY.EABILITYTYPE.UPGLADE_PLUS)
				{
					result += ability.VALUE;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Immediate removal: stops any fade started by AwayTips(float) and destroys the board object.
	/// </summary>
	public void AwayTips()
	{
		if(_tipsTweener != null)
		{
			_tipsTweener.Kill();
		}
		if (_tipsboard != null)
		{
			GameObject.Destroy(_tipsboard);
		}
	}

	/// <summary>
	/// Fades the board to alpha 0 over wait seconds without destroying it. The tween is kept in
	/// _tipsTweener so a later call or AwayTips() can kill it.
	/// </summary>
	public void AwayTips(float wait)
	{
		if (_tipsboard == null) { return; }
		if (_tipsTweener != null)
		{
			_tipsTweener.Kill();
		}

		_tipsTweener = _tipsboard.GetComponent<CanvasGroup>().DOFade(0, wait).Play();
	}

	/// <summary>
	/// The non-greedy pattern pairs carets left to right, and the inner texts are joined in order.
	/// "a^b^c^d^" gives "bd", and input with no pair gives an empty string. Because "." skips
	/// newlines, a pair split across lines is not matched.
	/// </summary>
	public string GetStringRegex(string input)
	{
		string result = "";

		MatchCollection mc = new Regex(@"\^(.*?)\^").Matches(input);

		List<string> regex = new List<string>();
		foreach (Match m in mc)
		{
			regex.Add(m.Groups[1].Value);
		}

		foreach (string s in regex)
		{
			result += s;
		}


		return result;
	}

	/// <summary>
	/// This is the complement of GetStringRegex: every caret pair and its inner text is removed, so
	/// "a^b^c^d^" gives "ac". A lone unmatched caret stays in the result.
	/// </summary>
	public string GetStringRegexMain(string input)
	{
		return new Regex(@"\^.*?\^").Replace(input, "");
	}
}
