/*
 * Adjusts spell power in battle using the caster's hand, deck, buffs, blocks, deck bonuses and
 * abilities, and holds a few small UI helpers of the UtilityManager singleton. CalcMagicKindEffect
 * takes the power built so far and changes it according to the spell's power-calc kind. It reads
 * master data from GameManager, enemy intent from BattleManager and state from the caster and
 * target CharaData. Some kinds hand off to CalcElementDeckPower, CalcTotalCardBlockPower and
 * CalcECardDeckPower, which walk the current lacryma's MagicList. The deck-bonus HP methods react
 * to a change in that list's size: SetDeckBonusStatus expects to be called after a card is added,
 * and DelDeckBonusStatus after one is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BU;
using UnityEngine;
using UnityEngine.UI;
using CHAR;

public partial class UtilityManager : SingletonMonoBehaviour<UtilityManager>
{
	#region MagicKindEffect
	/// <summary>
	/// Takes the power computed so far in ret and returns it changed by the spell's
	/// EMAGIC_POWER_CALC_KIND. Nearly every kind adds to ret, POWER_BY_SATAN_SOUL multiplies it,
	/// and a kind with no case here returns ret unchanged.
	/// </summary>
	private int CalcMagicKindEffect(CalcDamageData calcDamageData, int ret)
	{
		switch (calcDamageData.magicdata.EMAGIC_POWER_CALC_KIND)
		{
			// Gain per turn is ceil(base power × SINGULAR_TURN_PROGRESS_EFFECT) × Trun, capped at
			// the base power. Example: base 10 and factor 0.25 give ceil(2.5) = 3; turn 2 adds 6,
			// and turn 4 would give 12, so it adds 10.
			case MAGIC.EMAGIC_POWER_CALC_KIND.TURN_PROGRESS_EFFECT:
				//ターン経過による影響
				int powerperturn = CalcBasePower(calcDamageData.magicdata);
				//小数点はフロア切り上げ
				int total = (int)Math.Ceiling(powerperturn * SingletonMonoBehaviour<GameManager>.Ins.magicMaster.SINGULAR_TURN_PROGRESS_EFFECT) * calcDamageData.Trun;
				//最大威力を超えそうなら最大威力に
				if (powerperturn <= total)
				{
					ret += powerperturn;
				}
				else
				{
					ret += total;
				}
				break;
			case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_TEAM_CHARA:
				//パーティーメンバー数でParameter
				if (calcDamageData.magicdata.POWER_TEAM_CHARA != CHAR.ECHARAID.CH_None)
				{
					// Adds POWER_CALC_VALUE once if any saved party member has the character id
					// named by the spell. CH_None switches the bonus off.
					if (GameManager.Ins.GetSaveData().charaDatas.FindIndex((CHAR.CharaData c) =>
					{
						return c.PlayerData.eCHARAID == calcDamageData.magicdata.POWER_TEAM_CHARA;
					}) != -1)
					{
						ret += calcDamageData.magicdata.POWER_CALC_VALUE;
					}
				}
				break;
			// Adds one point per card left in the caster's CurrentDeck, but only while a battle
			// screen exists and a caster is set.
			case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_PILE:
				//手札の残り枚数で威力変動
				if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenBattle() != null)
				{
					if (calcDamageData.charaData != null)
					{
						ret += calcDamageData.charaData.PlayerData.CurrentDeck.Count();
					}
				}
				break;
			// Looks up the target's enemy group and scans the spells queued in its next sequence.
			// POWER_CALC_VALUE is added once if any of them is an attack, however many there are.
			case MAGIC.EMAGIC_POWER_CALC_KIND.DAMAGE_BY_TARGET_ATK:
				if (calcDamageData.TargetCharaData != null)
				{
					EnemyDataGroup TargetGroup = SingletonMonoBehaviour<BattleManager>.Ins.GetEnemyDataGroup(calcDamageData.TargetCharaData);
					bool ATK = false;
					foreach (COMDATA.SelectMagic mag in TargetGroup.NextCoSEQ.ASEQ)
					{
						if (mag.magic.TYPE == MAGIC.EMAGICTYPE.ATTACK)
						{
							ATK = true;
							break;
						}
					}
					if (ATK)
					{
						ret += calcDamageData.magicdata.POWER_CALC_VALUE;
					}
				}
				break;
			// Same scan as the attack case, checking for a queued defense spell instead.
			case MAGIC.EMAGIC_POWER_CALC_KIND.DAMAGE_BY_TARGET_DEF:
				if (calcDamageData.TargetCharaData != null)
				{
					EnemyDataGroup TargetGroup = SingletonMonoBehaviour<BattleManager>.Ins.GetEnemyDataGroup(calcDamageData.TargetCharaData);
					bool DEF = false;
					foreach (COMDATA.SelectMagic mag in TargetGroup.NextCoSEQ.ASEQ)
					{
						if (mag.magic.TYPE == MAGIC.EMAGICTYPE.DEFFENSE)
						{
							DEF = true;
							break;
						}
					}
					if (DEF)
					{
						ret += calcDamageData.magicdata.POWER_CALC_VALUE;
					}
				}
				break;
			// Same scan as the attack case, checking for a queued support spell instead.
			case MAGIC.EMAGIC_POWER_CALC_KIND.DAMAGE_BY_TARGET_SUP:
				if (calcDamageData.TargetCharaData != null)
				{
					EnemyDataGroup TargetGroup = SingletonMonoBehaviour<BattleManager>.Ins.GetEnemyDataGroup(calcDamageData.TargetCharaData);
					bool SUP = false;
					foreach (COMDATA.SelectMagic mag in TargetGroup.NextCoSEQ.ASEQ)
					{
						if (mag.magic.TYPE == MAGIC.EMAGICTYPE.SUPPORT)
						{
							SUP = true;
							break;
						}
					}
					if (SUP)
					{
						ret += calcDamageData.magicdata.POWER_CALC_VALUE;
					}
				}
				break;
			case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_BLOCKING_DAMAGE:
				ret += calcDamageData.charaData.prevReciveBlockDamage;
				break;
			// Half the block damage last received, rounded up: 7 gives 3.5, which becomes 4.
			case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_BLOCKING_DAMAGE_HALF:
				ret += Mathf.CeilToInt(calcDamageData.charaData.prevReciveBlockDamage / 2f);
				break;
			// The HP ratio is a fraction compared with HPPER_VALUE_F. Example: 30 of 100 HP gives
			// 0.3, which passes a 0.5 threshold and adds the bonus.
			case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_SELFHP_PER:
				if ((calcDamageData.charaData.currentHp / (float)calcDamageData.charaData.Hp) <= calcDamageData.magicdata.HPPER_VALUE_F)
				{
					ret += calcDamageData.magicdata.POWER_CALC_VALUE;
				}
				break;
			// Each debuff-category entry on the caster adds POWER_CALC_VALUE. With 3 debuffs and a
			// value of 2, this adds 6.
			case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_DEBUFF:
				ret += calcDamageData.charaData.BuffDEBuffs.Count(b => b.CATEGORY == BU.EBUFFCATEGORY.DEBUFF) * calcDamageData.magicdata.POWER_CALC_VALUE;
				break;
			// Multiplies the power already accumulated rather than adding to it, so ret 8 with a
			// value of 2 becomes 16. Duplicate soul buffs still multiply only once.
			case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_SATAN_SOUL:
				if (calcDamageData.charaData.BuffDEBuffs != null)
				{
					if (calcDamageData.charaData.BuffDEBuffs.Count(b => b.ID == BU.EBUFFDEBUFFID.BD_SATANSOUL) > 0)
					{
						ret *= calcDamageData.magicdata.POWER_CALC_VALUE;
					}
				}
				break;
			// Redraws count up to 3 at most. With 5 redraws and a value of 2, this adds 3 × 2 = 6.
			case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_REDRAW_COUNT:
				int RedrawCount = calcDamageData.charaData.currentRedraw;
				int limit = 3;
				if (RedrawCount > limit)
				{
					RedrawCount = limit;
				}
				ret += calcDamageData.magicdata.POWER_CALC_VALUE * RedrawCount;
				break;
			case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_TARGET_ELEC:
				if (calcDamageData.TargetCharaData != null)
				{
					// Counts the target's buff/debuff entries whose ID equals
					// POWER_BY_TARGET_DEBUFF and adds POWER_CALC_VALUE for each.
					ret += calcDamageData.TargetCharaData.BuffDEBuffs.Count(b => b.ID == calcDamageData.magicdata.POWER_BY_TARGET_DEBUFF) * calcDamageData.magicdata.POWER_CALC_VALUE;
				}
				break;
			case MAGIC.EMAGIC_POWER_CALC_KIND.DAMAGE_BY_BLOCK_VALUE:
				// During battle damage the caster's live block value is used. Otherwise the
				// precomputed TotalBlockValue from the calc data is used.
				if (calcDamageData.BattleDamageFlg)
				{
					ret += calcDamageData.charaData.blockPrm.BlockValue;
				}
				else
				{
					ret += calcDamageData.TotalBlockValue;
				}
				break;
			case MAGIC.EMAGIC_POWER_CALC_KIND.DAMAGE_BY_BLOCK_VALUE_HARF:
				if (calcDamageData.BattleDamageFlg)
				{
					// Half of the chosen block value, rounded up: a block of 5 gives 3.
					var v = Math.Ceiling(calcDamageData.charaData.blockPrm.BlockValue / 2.0);
					ret += (int)v;
				}
				else
				{
					var v = Math.Ceiling(calcDamageData.TotalBlockValue / 2.0);
					ret += (int)v;
				}
				break;
			// Counts cards in the hand. A card adds 1 if its element is in POWER_CALC_ELEMENTs. It
			// adds 1 more if the list's first entry is a group element (MAGE_TAKEOVER covering
			// fire and water, MAGE_THUNDERREGION covering thunder, rupture and shock) and the
			// card's element is in that group, so one card can count twice.
			case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT:
				//手札指定属性ユニーク個数
				int Deck_Cnt = 0;
				bool MovedFlg = false;
				if (calcDamageData.charaData.PlayerData.HandCard != null)
				{
					foreach (MAGIC.MagicSlotData card in calcDamageData.charaData.PlayerData.HandCard)
					{
						if (card != null)
						{
							if (card.EMAGICID != MAGIC.EMAGICID.NONE)
							{
								MAGIC.Magic magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == card.EMAGICID);
								if (magic != null)
								{
									//自身が手札にあった時にスルーするための物
									if ((MovedFlg == false) && magic.ID == calcDamageData.magicdata.ID)
									{
										// Only the first hand card whose ID matches the casting
										// spell is skipped, so the spell does not count itself.
										// Any further copies of it are counted.
										MovedFlg = true;
										continue;
									}
									if (calcDamageData.magicdata.POWER_CALC_ELEMENTs.Count(p => p == magic.ELEMENT) > 0)
									{
										Deck_Cnt += 1;
									}
									if (calcDamageData.magicdata.POWER_CALC_ELEMENTs != null && calcDamageData.magicdata.POWER_CALC_ELEMENTs.Count > 0)
									{
										switch (calcDamageData.magicdata.POWER_CALC_ELEMENTs[0])
										{
											case COMDATA.EELEMENT.MAGE_TAKEOVER:
												switch (magic.ELEMENT)
												{
													case COMDATA.EELEMENT.MAGE_FIRE:
													case COMDATA.EELEMENT.MAGE_WATER:
														Deck_Cnt += 1;
														break;
												}
												break;
											case COMDATA.EELEMENT.MAGE_THUNDERREGION:
												switch (magic.ELEMENT)
												{
													case COMDATA.EELEMENT.MAGE_THUNDER:
													case COMDATA.EELEMENT.MAGE_RUPTURE:
													case COMDATA.EELEMENT.MAGE_SHOCK:
														Deck_Cnt += 1;
														break;
												}
												break;
										}
									}
								}
							}
						}
					}
					// Example: the list is [MAGE_TAKEOVER] and the hand holds this spell, one fire
					// card and one water card. The count is 2, so a value of 3 adds 6. Nothing is
					// added when HandCard is null.
					ret += Deck_Cnt * calcDamageData.magicdata.POWER_CALC_VALUE;
				}
				break;
			case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT_DECK:
				//手札指定属性ユニーク個数
				ret += CalcElementDeckPower(calcDamageData.charaData, calcDamageData.magicdata);
				break;
			case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_TOTAL_BLOCK:
				//残り手札のガード魔法から所持算出
				Debug.Log(calcDamageData.magicdata.ID.ToString());
				ret += CalcTotalCardBlockPower(calcDamageData.charaData);
				break;
			case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_CARD_COUNT_DECK:
				// Adds POWER_CALC_VALUE per deck slot holding the card named by POWER_CALC_CARD.
				ret += CalcECardDeckPower(calcDamageData.charaData, calcDamageData.magicdata);
				break;
			// The MP cost picks a weighting entry, clamped to the last one. The gain is then
			// (MpCost + weighting) × POWER_CALC_VALUE. Example: weightings [0,1,3], MpCost 5 and
			// value 2 use the last entry 3, giving (5+3)×2 = 16. MpCost 1 uses 1, giving 4. An
			// empty list leaves the weighting at 0 when the cost is above -1.
			case MAGIC.EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE:
				int addpower = 0;
				int count = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_DAMAGE_WEIGHTING.Count - 1;
				if (count < calcDamageData.MpCost)
				{
					if (count != -1)
					{
						addpower = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_DAMAGE_WEIGHTING[count];
						Debug.Log("MPCost" + calcDamageData.MpCost.ToString() + "MAG_DAMAGE_WEIGHTING" + SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_DAMAGE_WEIGHTING[count].ToString() + "Value" + addpower.ToString() + "count " + count.ToString());
					}
					Debug.Log("MPCost" + calcDamageData.MpCost.ToString() + "Value" + addpower.ToString() + "count " + count.ToString());
				}
				else
				{
					Debug.Log("MPCost" + calcDamageData.MpCost.ToString() + "MAG_DAMAGE_WEIGHTING" + SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_DAMAGE_WEIGHTING[calcDamageData.MpCost].ToString() + "Value" + addpower.ToString());
					addpower = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_DAMAGE_WEIGHTING[calcDamageData.MpCost];
				}
				ret += (calcDamageData.MpCost + addpower) * calcDamageData.magicdata.POWER_CALC_VALUE;
				break;
			case MAGIC.EMAGIC_POWER_CALC_KIND.FIRST_HIT_BONUS:
				// Bonus applies only when SelectNum is 0.
				if (calcDamageData.SelectNum == 0)
				{
					ret += _magicMaster.SINGULAR_MAG_FIRST_HIT_BOUNUS;
				}

				break;
			case MAGIC.EMAGIC_POWER_CALC_KIND.LAST_HIT_BONUS:
				// Bonus applies only when SelectNum equals TotalSelectNum.
				if (calcDamageData.SelectNum == calcDamageData.TotalSelectNum)
				{
					ret += _magicMaster.SINGULAR_MAG_LAST_HIT_BOUNUS;
				}
				break;
			case MAGIC.EMAGIC_POWER_CALC_KIND.SELECTION_ORDER_BONUS:
				// Grows linearly with SelectNum: SelectNum 2 with a value of 3 adds 6.
				ret += calcDamageData.SelectNum * calcDamageData.magicdata.POWER_CALC_VALUE;
				break;
		}
		return ret;
	}

	/// <summary>
	/// Counts across the whole current lacryma deck using the same two element tests as the hand
	/// case. Unlike the hand case, it does not skip the casting spell. Returns 0 when MagicList is
	/// null.
	/// </summary>
	public int CalcElementDeckPower(CharaData charaData, MAGIC.Magic emagic)
	{
		int ret = 0;
		//手札指定属性ユニーク個数
		int Deck_Cnt = 0;
		if (charaData.PlayerData.currentLacryma.MagicList != null)
		{
			foreach (MAGIC.MagicSlotData card in charaData.PlayerData.currentLacryma.MagicList)
			{
				if (card != null)
				{
					if (card.EMAGICID != MAGIC.EMAGICID.NONE)
					{
						MAGIC.Magic magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == card.EMAGICID);
						if (magic != null)
						{
							if (emagic.POWER_CALC_ELEMENTs.Count(p => p == magic.ELEMENT) > 0)
							{
								Deck_Cnt += 1;
							}
							if (emagic.POWER_CALC_ELEMENTs != null && emagic.POWER_CALC_ELEMENTs.Count > 0)
							{
								switch (emagic.POWER_CALC_ELEMENTs[0])
								{
									case COMDATA.EELEMENT.MAGE_TAKEOVER:
										switch (magic.ELEMENT)
										{
											case COMDATA.EELEMENT.MAGE_FIRE:
											case COMDATA.EELEMENT.MAGE_WATER:
												Deck_Cnt += 1;
												break;
										}
										break;
									case COMDATA.EELEMENT.MAGE_THUNDERREGION:
										switch (magic.ELEMENT)
										{
											case COMDATA.EELEMENT.MAGE_THUNDER:
											case COMDATA.EELEMENT.MAGE_RUPTURE:
											case COMDATA.EELEMENT.MAGE_SHOCK:
												Deck_Cnt += 1;
												break;
										}
										break;
								}
							}
						}
					}
				}
			}
			ret += Deck_Cnt * emagic.POWER_CALC_VALUE;
		}
		return ret;
	}

	/// <summary>
	/// Runs CalcPower on each defense spell in the current deck. Each call gets that slot's value
	/// and ex magic and the caster's current Mp as MpCost. The sum is doubled, so guard cards worth
	/// 4 and 5 give 18.
	/// </summary>
	public int CalcTotalCardBlockPower(CharaData charaData)
	{
		int ret = 0;
		if (charaData.PlayerData.currentLacryma.MagicList != null)
		{
			foreach (MAGIC.MagicSlotData ml in charaData.PlayerData.currentLacryma.MagicList)
			{
				// Empty slots, slots with no spell id and slots with no master entry are skipped.
				if (ml == null || ml.EMAGICID == MAGIC.EMAGICID.NONE)
				{
					continue;
				}
				MAGIC.Magic magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == ml.EMAGICID);
				if (magic != null && magic.TYPE == MAGIC.EMAGICTYPE.DEFFENSE)
				{
					CalcDamageData calcDamageData = new CalcDamageData();
					calcDamageData.charaData = charaData;
					calcDamageData.magicdata = magic;
					calcDamageData.exvalue = ml.Value;
					calcDamageData.MpCost = charaData.Mp;
					calcDamageData.exMagic = ml.ExMagic;
					ret += SingletonMonoBehaviour<UtilityManager>.Ins.CalcPower(calcDamageData);
				}
			}
		}
		return ret * 2;
	}
	/// <summary>
	/// Counts deck slots whose spell ID equals POWER_CALC_CARD and multiplies by POWER_CALC_VALUE.
	/// Slots with no master entry are not counted.
	/// </summary>
	public int CalcECardDeckPower(CharaData charaData, MAGIC.Magic emagic)
	{
		int ret = 0;
		//手札指定属性ユニーク個数
		int Deck_Cnt = 0;
		if (charaData.PlayerData.currentLacryma.MagicList != null)
		{
			foreach (MAGIC.MagicSlotData card in charaData.PlayerData.currentLacryma.MagicList)
			{
				if (card != null)
				{
					if (card.EMAGICID != MAGIC.EMAGICID.NONE)
					{
						MAGIC.Magic magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == card.EMAGICID);
						if (magic != null)
						{
							if (emagic.POWER_CALC_CARD == magic.ID)
								Deck_Cnt += 1;
						}
					}
				}
			}
			ret += Deck_Cnt * emagic.POWER_CALC_VALUE;
		}
		return ret;
	}

	/// <summary>
	/// Nets the caster's entries of the requested value type: buffs add their Value, debuffs
	/// subtract it, and a REBELLION buff adds Value × attacks received. The net is clamped to
	/// -100..100. Example: a buff of 30, a REBELLION buff of 20 after 3 hits (60) and a debuff of
	/// 10 give 80.
	/// </summary>
	public int CalcBuffDebuff(CharaData C, EVALUTYPE_BUFFDEBUFF type)
	{
		int ret = 0;
		float rate = 0;
		if (C.BuffDEBuffs.Count > 0)
		{
			C.BuffDEBuffs.ForEach((COMDATA.BUFFDEBUFF bd) =>
			{
				if (bd.vALUTYPE == type)
				{
					if (bd.CATEGORY == EBUFFCATEGORY.BUFF)
					{
						if (bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.REBELLION)
						{
							//瀕死反骨魔法
							rate += C.prevReciveAttackCount * bd.Value;
						}
						else
						{
							rate += bd.Value;
						}
					}
					else
					{
						rate -= bd.Value;
					}
				}
			});
			//上限は100とする
			if (rate > 100f)
			{
				rate = 100f;
			}
			//下限は-100とする
			if (rate < -100f)
			{
				rate = -100f;
			}
			if (rate != 0)
			{
				// Unity's RoundToInt sends an exact .5 to the even neighbour, so 2.5 becomes 2.
				ret = Mathf.RoundToInt(rate);
			}
		}
		return ret;
	}
	#endregion

	// 属性魔法連携条件
	public bool CheckSpCondition(MAGIC.Magic magic, List<MAGIC.SPCommandCondition> sPCommandConditions)
	{
		// An empty condition list always passes. Otherwise passing any one condition is enough,
		// but a NOT_ADAPTED_TO_ALL entry returns false as soon as the loop reaches it, even after
		// an earlier match.
		bool ret = false;
		if (sPCommandConditions.Count == 0)
		{
			return true;
		}
		foreach (MAGIC.SPCommandCondition sp in sPCommandConditions)
		{
			switch (sp.eSPCONDITIONTYPE)
			{
				// 魔法IDが同一
				case MAGIC.ESPCONDITIONTYPE.MAGICID:
					if (magic.ID == sp.eMAGICID)
					{
						ret = true;
					}
					break;

				// 魔法タイプ
				case MAGIC.ESPCONDITIONTYPE.EMAGICTYPE:
					if (magic.TYPE == sp.eMAGICTYPE)
					{
						// A SUPPORT type condition also requires the spell's main kind to be HEAL.
						// Any other type only needs the types to be equal.
						if (sp.eMAGICTYPE == MAGIC.EMAGICTYPE.SUPPORT)
						{
							if (magic.MAIN_MAGICKIND == MAGIC.EMAGICKIND.HEAL)
							{
								ret = true;
							}
						}
						else
						{
							ret = true;
						}
					}
					break;

				// 次の魔法使用時のみ
				case MAGIC.ESPCONDITIONTYPE.NEXT_CARD_ONLY:
					// Passes only when it is the only condition in the list.
					if (sPCommandConditions.Count == 1)
					{
						ret = true;
					}
					break;

				// 使用時中断
				case MAGIC.ESPCONDITIONTYPE.NOT_ADAPTED_TO_ALL:
					return false;

				// 主種別
				case MAGIC.ESPCONDITIONTYPE.MAIN_KIND:
					if (magic.MAIN_MAGICKIND == sp.MAINKIND)
					{
						ret = true;
					}
					break;

			}

		}
		return ret;
	}

	/// <summary>
	/// The status UI object is picked by the character's SEQ. A bonus applies only when the deck
	/// size exactly equals its CardCount, so this must run right after the card that reaches the
	/// threshold is added. Running it twice at the same size applies the HP twice.
	/// </summary>
	public void SetDeckBonusStatus(CharaData charaData)
	{
		//デッキボーナスの適用
		GameObject HpBarobj = SingletonMonoBehaviour<BDUIManager>.Ins.GetBDUIStatusPrefabs()[charaData.SEQ];
		foreach (DeckBosnuTable deckbonus in SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == charaData.PlayerData.eCHARAID).DECKBONUSs)
		{
			// HP上昇系とMP上昇系はデッキボーナスから検索して適用
			if (deckbonus.CardCount == charaData.PlayerData.currentLacryma.MagicList.Count)
			{
				DECK.DeckBonus d = SingletonMonoBehaviour<GameManager>.Ins.deckBonusMaster.DBs.Find(de => de.ID == deckbonus.eDECKBONUSID);
				switch (d.TYPE)
				{
					case DECK.EDECKBONUSTYPE.HP:
						// Raises current HP and max HP by the same amount so the character's
						// missing HP stays the same.
						charaData.currentHp += (int)d.VALUE;
						charaData.Hp += (int)d.VALUE;
						HpBarobj.GetComponent<BDUIStatusManager>().GlowHp();
						break;
					// MP bonuses have no effect here.
					case DECK.EDECKBONUSTYPE.MP:
						break;
				}
			}
		}
	}

	/// <summary>
	/// Reverses SetDeckBonusStatus. It matches CardCount − 1, so it expects the card to be already
	/// removed: a 10-card bonus is removed when the deck drops to 9.
	/// </summary>
	public void DelDeckBonusStatus(CharaData charaData, GameObject bdui)
	{
		foreach (DeckBosnuTable deckbonus in SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == charaData.PlayerData.eCHARAID).DECKBONUSs)
		{
			// HP上昇系とMP上昇系はデッキボーナスから検索して適用
			if (deckbonus.CardCount - 1 == charaData.PlayerData.currentLacryma.MagicList.Count)
			{
				DECK.DeckBonus d = SingletonMonoBehaviour<GameManager>.Ins.deckBonusMaster.DBs.Find(de => de.ID == deckbonus.eDECKBONUSID);
				switch (d.TYPE)
				{
					case DECK.EDECKBONUSTYPE.HP:
						charaData.Hp -= (int)d.VALUE;
						// After max HP falls, current HP is clamped so it never exceeds the new
						// maximum.
						if (charaData.Hp < charaData.currentHp)
						{
							charaData.currentHp = charaData.Hp;
						}
						bdui.GetComponent<BDUIStatusManager>().DownHp();
						break;
					case DECK.EDECKBONUSTYPE.MP:
						break;
				}
			}
		}
	}

	/// <summary>
	/// Enemies get 0. Every bonus whose CardCount the deck has reached applies, so thresholds
	/// stack. A POWER bonus that matches the spell's element on a non-special spell adds VALUE−1,
	/// VALUE or VALUE+2 for an MP cost of 1, 2 or 3; other costs add nothing. Example: a VALUE of 3
	/// on a cost-3 spell adds 5.
	/// </summary>
	public int CalcDeckBonusPower(CharaData charaData, MAGIC.Magic magicdata)
	{
		int ret = 0;
		//敵だったらはじく
		if (charaData.eCHARATYPE == COMDATA.ECHARATYPE.ENEMY)
		{
			return ret;
		}
		foreach (CHAR.DeckBosnuTable deckbonus in SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == charaData.PlayerData.eCHARAID).DECKBONUSs)
		{
			// POWERアップはデッキボーナスから検索して適用
			if (deckbonus.CardCount <= charaData.PlayerData.currentLacryma.MagicList.Count)
			{
				DECK.DeckBonus d = SingletonMonoBehaviour<GameManager>.Ins.deckBonusMaster.DBs.Find(de => de.ID == deckbonus.eDECKBONUSID);
				if (d.TYPE == DECK.EDECKBONUSTYPE.POWER)
				{
					if (magicdata.ELEMENT == d.EELEMENT &&
							magicdata.TYPE != MAGIC.EMAGICTYPE.SPCIAL)
					{
						switch (SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == magicdata.ID).MPCOST)
						{
							case 1:
								ret += (int)d.VALUE - 1;
								break;
							case 2:
								ret += (int)d.VALUE;
								break;
							case 3:
								ret += (int)d.VALUE + 2;
								break;
						}
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Sums bonuses from every ability id in the current lacryma, so a duplicated id counts once
	/// per copy.
	/// </summary>
	public int CalcAbilityPower(CharaData charaData, MAGIC.Magic magicdata)
	{
		int ret = 0;
		foreach (ABILITY.EABILITID abi in charaData.PlayerData.currentLacryma.AbilityIds)
		{
			ABILITY.Ability ability = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(abm => abm.ID == abi);
			switch (ability.eVALUTYPE)
			{
				case ABILITY.EABILITYTYPE.MAGIC_ENHANCE:
					// Applies only when the spell's ID equals the ability's ENHANCE_MAGICID.
					if (magicdata.ID == ability.ENHANCE_MAGICID)
					{
						//デッキに存在する魔法の威力上昇
						ret += SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(abm => abm.ID == abi).VALUE;
					}
					break;
				case ABILITY.EABILITYTYPE.MAGIC_ENHANCE_COST:
					//攻撃魔法かガード魔法の威力上昇
					switch (magicdata.MAIN_MAGICKIND)
					{
						case MAGIC.EMAGICKIND.NONE:
						case MAGIC.EMAGICKIND.CUT:
						case MAGIC.EMAGICKIND.BLOCK:
							// A fixed bonus by master MP cost: cost 1 adds 1, cost 2 adds 3, cost
							// 3 adds 6. This applies only to main kinds NONE, CUT and BLOCK, and
							// other costs add nothing.
							switch (SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == magicdata.ID).MPCOST)
							{
								case 1:
									ret += 1;
									break;
								case 2:
									ret += 3;
									break;
								case 3:
									ret += 6;
									break;
							}
							break;
					}
					break;
				case ABILITY.EABILITYTYPE.ATTACK_NO_ELEMENT:
					// Requires an attack spell with no element and main kind NONE.
					if (magicdata.ELEMENT == COMDATA.EELEMENT.NONE
							&& magicdata.MAIN_MAGICKIND == MAGIC.EMAGICKIND.NONE
							&& magicdata.TYPE == MAGIC.EMAGICTYPE.ATTACK)
					{
						ret += SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(abm => abm.ID == abi).VALUE;
					}
					break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Builds a new list on every call. It holds the owned COMBO_PLUS or COMBO_MULTI abilities,
	/// followed by one generated COMBO_PLUS ability per flex chain pairing its two spell ids.
	/// </summary>
	public List<ABILITY.Ability> GetComboAbility(CharaData charaData)
	{
		List<ABILITY.Ability> ComboAbilitys = new List<ABILITY.Ability>();
		charaData.PlayerData.currentLacryma.AbilityIds.ForEach((ABILITY.EABILITID a) =>
		{
			if (SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Count(ab => ab.ID == a &&
			(ab.eVALUTYPE == ABILITY.EABILITYTYPE.COMBO_PLUS || ab.eVALUTYPE == ABILITY.EABILITYTYPE.COMBO_MULTI)) > 0)
			{
				ABILITY.Ability ability = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == a);
				// 保険
				if (ability.CONBOs.Count < 2)
				{
					Debug.Log("コンビネーションアイビリティ魔法設定不備!");
					return;
				}
				ComboAbilitys.Add(ability);
			}
		});
		foreach (FlexChain f in charaData.PlayerData.currentLacryma.flexChains)
		{
			ABILITY.Ability a = new ABILITY.Ability();
			a.ID = f.eABILITID;
			a.eVALUTYPE = ABILITY.EABILITYTYPE.COMBO_PLUS;
			a.CONBOs = new List<MAGIC.EMAGICID>();
			a.CONBOs.Add(f.magicId_A);
			a.CONBOs.Add(f.magicId_B);
			ComboAbilitys.Add(a);
		}
		return ComboAbilitys;
	}

	// アニメーションのtriggerを初期化
	public void ResetTriggers(Animator self)
	{
		// Clears every trigger parameter so that a trigger set earlier but not yet used cannot
		// fire later.
		foreach (AnimatorControllerParameter p in self.parameters)
		{
			if (p.type == AnimatorControllerParameterType.Trigger)
			{
				self.ResetTrigger(p.name);
			}
		}
	}

	public Color MakeAbilityEffectColor(ABILITY.Ability ability)
	{

		Color ret;
		// Uses the first color entry for the ability's type, or the default text color when no
		// entry matches.
		if (_systemVariableMaster.SystemColor.SystemAbilityTypeColors.Count(type => type.eABILITYTYPE == ability.eVALUTYPE) != 0)
		{
			ret = _systemVariableMaster.SystemColor.SystemAbilityTypeColors.Find(type => type.eABILITYTYPE == ability.eVALUTYPE).COLOR;
		}
		else
		{
			ret = _systemVariableMaster.SystemColor.SystemColorTextDefult;
		}
		return ret;
	}

	// 飾りの説明文を作る
	public string MakeAmuletDescription(AMULET.Amulet amulet)
	{
		return "";
	}

	// 飾りの効果文の色
	public Color MakeAmuletEffectColor(AMULET.Amulet amulet)
	{
		return _systemVariableMaster.SystemColor.SystemColorTextDefult;
	}

	#region DungeonPointer

	/// <summary>
	/// Clears the remembered target as well as the pointer. The field is nulled because Unity's
	/// Destroy takes effect only at the end of the frame.
	/// </summary>
	public void AwayDungeonPointer()
	{
		Debug.Log("Util AwayPointer");
		_prevDungeonPointerTarget = null;
		Destroy(_dungeonPointer);
		_dungeonPointer = null;
	}

	public void EnableDungeonPointer(bool Flg)
	{
		EnableDungeonPointerFlg = Flg;
	}

	#endregion
}
