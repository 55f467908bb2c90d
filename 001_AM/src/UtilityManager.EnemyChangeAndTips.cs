/*
 * Derives battle tuning values and enemy substitutions from the GameManager.Ins master tables and
 * the current save data. It computes a chain value for a pair of spells, an adjustment for battle
 * gimmick conditions by quest and difficulty, a random draw of lost amulets, and the replacement
 * IDs for normal enemies and bosses. Each method reads the save and masters again on every call
 * and keeps nothing between calls. The tips flag and the read-tips list that the last two methods
 * touch are the only state held on the instance. Random choices all go through
 * CALBETECRandom.Range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using QUEST;
using AMULET;
using MAGIC;
using COMDATA;
using ENEMY;
using CHAR;
using Cysharp.Threading.Tasks;
using GIMMICK;
using DIFF;

public partial class UtilityManager : SingletonMonoBehaviour<UtilityManager>
{
	/// <summary>
	/// Traced example: both spells' MAGLISTs sum to 10, so ret is 4 + 4 = 8; b is ranged and a is
	/// not BLOCK, so ret becomes ceil(8 * 0.5) = 4, then b.MPCOST 1 raises it to 5; a cost sum of 2
	/// adds nothing, giving 5 before any deck bonus.
	/// </summary>
	public int GetChainValue(EMAGICID A, EMAGICID B, CHAR.CharaData charaData = null)
	{
		int ret = 0;
		//呪文の平均値を求める
		Magic a = GameManager.Ins.magicMaster.MAGICs.Find((MAGIC.Magic MA) => MA.ID == A);
		Magic b = GameManager.Ins.magicMaster.MAGICs.Find((MAGIC.Magic MA) => MA.ID == B);
		// Each spell adds 40% of its MAGLISTs total, rounded up on its own, so two sums of 11 give
		// 5 + 5 = 10 rather than ceil(8.8) = 9.
		ret += Mathf.CeilToInt(a.MAGLISTs.Sum() * 0.4f);
		ret += Mathf.CeilToInt(b.MAGLISTs.Sum() * 0.4f);

		//投射魔法のとき3属性だと値が小さすぎるので補正
		if (b.RANGE == true)
		{
			// A BLOCK-type first spell keeps 70% of the ranged value, any other keeps 50%.
			if (a.MAIN_MAGICKIND == EMAGICKIND.BLOCK)
			{
				ret = Mathf.CeilToInt(ret * 0.7f);
			}
			else
			{
				ret = Mathf.CeilToInt(ret * 0.5f);
			}
			// These floors apply only to ranged b with cost 1, 2 or 3; any other cost keeps the
			// scaled value as it is.
			switch (b.MPCOST)
			{
				case 1:
					if (ret < 5)
						ret = 5;
					break;
				case 2:
					if (ret < 6)
						ret = 6;
					break;
				case 3:
					if (ret < 8)
						ret = 8;
					break;
			}
		}
		//消費FSの合計によって補正
		int costValue = a.MPCOST + b.MPCOST;

		// A cost sum of 2 or less adds nothing; 3 adds 1, 4 adds 3, 5 adds 5, and 6 or more adds
		// 6.
		if (costValue > 2)
		{
			switch (costValue)
			{
				case 3:
					ret += 1;
					break;
				case 4:
					ret += 3;
					break;
				case 5:	
					ret += 5;
					break;
				default:
					ret += 6;
					break;
			}
		}
		//A属性が投射魔法でB属性が投射魔法でないとき
		if (a.RANGE == true && b.RANGE == false)
		{
			ret += 2;
		}
		//B属性の消費FSが0のとき
		if (b.MPCOST == 0)
		{
			// A zero-cost b loses 3 but never ends below 2, for example 4 becomes 1 and is raised
			// to 2.
			ret -= 3;
			if (ret < 2)
			{
				ret = 2;
			}
		}


		
		//属性の書かれた枚数で威力が決まるとき補正

		if (b.EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT_DECK)
		{
			// Only deck-count spells get this: RARE stays, SUPERRARE adds 1, ULTRARARE adds 2,
			// other rarities add nothing.
			switch (b.RARITY)
			{
				case ERARITY.RARE:
					ret = ret;
					break;
				case ERARITY.SUPERRARE:
					ret += 1;
					break;
				case ERARITY.ULTRARARE:
					ret += 2;
					break;
			}
		}

		//デッキボーナス処理
		int DkValue = 0;

		if (charaData != null)
		{
			// The character from PlayerData must exist in the chara master, and each bonus needs
			// its CardCount reached by the current lacryma's magic list.
			foreach (CHAR.DeckBosnuTable deckBonus in GameManager.Ins.charaMaster.Charas.Find((CHAR.Chara c) => c.ID == charaData.PlayerData.eCHARAID).DECKBONUSs)
			{
				//枚数に指定がある場合はその枚数に合わせてデッキボーナスを参照する
				if (deckBonus.CardCount <= charaData.PlayerData.currentLacryma.MagicList.Count)
				{
					//デッキボーナスの統一化
					DECK.DeckBonus deckData = GameManager.Ins.deckBonusMaster.DBs.Find((DECK.DeckBonus de) => de.ID == deckBonus.eDECKBONUSID);

					// DkValue is assigned, not summed, so with several qualifying CHAIN bonuses
					// the last one in DECKBONUSs decides; ret 10 with VALUE 0.2 gives 2, for a
					// total of 12.
					if (deckData.TYPE == DECK.EDECKBONUSTYPE.CHAIN)
					{
						DkValue = Mathf.RoundToInt(ret * deckData.VALUE);
					}
				}
			}
		}
		ret += DkValue;
		return ret;
	}

	/// <summary>
	/// Walks from the given transform up to the root and returns false at the first CanvasGroup
	/// whose interactable is false; with no such group, or a null transform, it returns true.
	/// </summary>
	public bool IsInteractable(Transform transform)
	{
		Transform current = transform;

		while (current != null)
		{
			var canvasGroup = current.GetComponent<CanvasGroup>();
			if (canvasGroup != null && !canvasGroup.interactable)
			{
				return false;
			}
			current = current.parent;
		}

		return true;
	}

	/// <summary>
	/// Returns an adjustment that starts at 0 and depends on the condition's cancel type, the
	/// current quest, floor and star difficulty.
	/// </summary>
	public int GetDiffGimmikValue(BattleGimmickCondition battleGimmickCondition, ENEMY.ESIZE eSIZE = ENEMY.ESIZE.L)
	{
		int ret = 0;

		SaveData saveData = GameManager.Ins.GetSaveData();

		//現在のクエストの難易度
		Difficulty currentDifficulty = saveData.tmpQuestData.Difficulty;

		// Quest IDs above 114 return 0 before the condition is even read.
		if((int)saveData.currentDungeon.qUESTID > 114)
        {
			//バトル記憶装置の重複を防ぐため終了する
			return ret;

		}


		ESPATTACK_CANCELE_TYPE eSPATTACK_CANCELE_TYPE = battleGimmickCondition.eSPATTACK_CANCELE_TYPE;
		switch (eSPATTACK_CANCELE_TYPE)
		{
			case ESPATTACK_CANCELE_TYPE.CARD_NUM:
				// On Abyss floors 1 and 2, a card-count value above 5 is reduced by half of it
				// with integer division, for example 7 gives -3; other Abyss floors get 0.
				if (saveData.currentDungeon.qUESTID == EQUESTID.QS_ABYSS && saveData.currentDungeon.CurrentFloor <= 2 && battleGimmickCondition.VALUE > 5)
				{
					ret -= battleGimmickCondition.VALUE / 2;
				}
				else if (saveData.currentDungeon.qUESTID != EQUESTID.QS_ABYSS)
				{
					// Card counts below 3 keep 0 before difficulty is considered.
					if (battleGimmickCondition.VALUE < 3)
					{
						break;
					}

					//ギミック難易度をマッピング
					switch (currentDifficulty.StarNum)
					{
						// ret is assigned here, not added: 0 stars give -2, 1 or 2 stars give -1,
						// 3 or more stay at 0.
						case 0:
							ret = -2;
							Debug.Log("ギミック難易度補正 -2");
							break;
						case 1:
							ret = -1;
							Debug.Log("ギミック難易度補正 -1");
							break;
						case 2:
							ret = -1;
							Debug.Log("ギミック難易度補正 -1");
							break;
					}

                }

                break;
			case ESPATTACK_CANCELE_TYPE.MAGIC_CHAIN:
				if (battleGimmickCondition.VALUE < 3)
				{
					break;
				}

				//ギミック難易度をマッピング
				switch (currentDifficulty.StarNum)
				{
					// Chain conditions of 3 or more drop by 1 for 0 to 2 stars and are left alone
					// otherwise.
					case 0:
					case 1:
					case 2:
						ret = -1;
						Debug.Log("ギミック難易度補正 -1");
						break;
				}
				break;
			// The DAMAGE branch adds up several bonuses, one after another, into ret.
			case ESPATTACK_CANCELE_TYPE.DAMAGE:
				if (saveData.currentDungeon.eQUESTTYPE == EQUESTTYPE.MUGEN)
				{
					// Past floor 10 of a MUGEN quest, floor 12 adds 60 for most gimmicks but only
					// 12 for the goblin bomb.
					if (saveData.currentDungeon.CurrentFloor > 10 && battleGimmickCondition.eGIMICKID != EGIMICKID.GIMMICK_GOBLINE_BOMB)
					{
						ret += saveData.currentDungeon.CurrentFloor * 5;
					}
					else if (saveData.currentDungeon.CurrentFloor > 10)
					{
						ret += saveData.currentDungeon.CurrentFloor;
					}
				}

				// With a star-4 Gate and battle data present, this 80 and the one in the switch
				// below both apply, for 160; star 5 or more only gets the later 80.
				if (saveData.currentDungeon.qUESTID == EQUESTID.QS_GATE || saveData.currentDungeon.qUESTID == EQUESTID.QS_GATE_EN)
				{
					if (currentDifficulty.StarNum == 4)
					{
						ret += 80;
					}
				}

				if (saveData.tmpBattleData != null)
				{
					switch (saveData.currentDungeon.qUESTID)
					{
						case EQUESTID.QS_LABYRINTH_EN:
						case EQUESTID.QS_LABYRINTH_DAILY:
							break;
						// Boss Rush adds 120 at exactly 1 star and 180 at any other star count.
						case EQUESTID.QS_BOSSRUSH:
							if (currentDifficulty.StarNum != 1)
								ret += 180;
							else
								ret += 120;
							break;
						case EQUESTID.QS_GATE:
						case EQUESTID.QS_GATE_EN:
							if (currentDifficulty.StarNum > 3)
							{
								ret += 80;
							}
							break;
						case EQUESTID.QS_DEEP_LABYRINTH:
						case EQUESTID.QS_DEEP_LABYRINTH_EN:
							if (currentDifficulty.StarNum > 3)
								ret += 120;
							break;
					}
				}
				break;
		}

		return ret;
	}



	/// <summary>
	/// Draws up to count distinct lost amulets; each pass picks one at random from the amulets
	/// still eligible, and an empty pool adds nothing, so the list can be shorter than count.
	/// </summary>
	public List<EAMULETID> SetDrawnLostAmulet(int count)
	{
		List<EAMULETID> ret = new List<EAMULETID>();

		SaveData saveData = GameManager.Ins.GetSaveData();
		//残影サイトを排出する先頭JEWELの選定
		for (int i = 0; i < count; i++)
		{
			//候補を格納する変数
			List<EAMULETID> hitEAMULETIDs = new List<EAMULETID>();
			//それぞれの総当たりで残石サイトを排出するかのフラグ
			foreach (AMULET.Amulet am in GameManager.Ins.amuletMaster.Amulets.Where(amu => !saveData.AcquiredAmulets.Contains(amu.ID) && !ret.Contains(amu.ID) && amu.LOSTFLG == true))
			{
				// An amulet qualifies only if it is unacquired, not yet drawn, flagged lost, not
				// hidden from the library, and tied to no character or to a playable one.
				if (am.eCHARAID == CHAR.ECHARAID.CH_None || saveData.PlayableCharacters.FindIndex(c => c.PlayerData.eCHARAID == am.eCHARAID) != -1)
				{
					if (am.LIBRARY_HIDDEN_FLG == false)
					{
						hitEAMULETIDs.Add(am.ID);
					}
				}
			}

			//候補がいなかったらスルー
			if (hitEAMULETIDs.Count > 0)
				ret.Add(hitEAMULETIDs[CALBETECRandom.Range(0, hitEAMULETIDs.Count())]);
		}


		return ret;
	}


	public EENEMYID ChangeEnemy(EENEMYID Before_ENEMYID)
	{
		SaveData saveData = GameManager.Ins.GetSaveData();

		// Missing save, dungeon or quest data returns the input unchanged.
		if (saveData == null)
		{
			return Before_ENEMYID;
		}
		if (saveData.currentDungeon == null)
		{
			return Before_ENEMYID;
		}
		if (saveData.tmpQuestData == null)
		{
			return Before_ENEMYID;
		}

		// These bosses are never swapped by this method; ChangeEnemyBoss handles them.
		switch (Before_ENEMYID)
		{
			case EENEMYID.EN_DERIORA:
			case EENEMYID.EN_DROMANIMA:
			case EENEMYID.EN_EVILOGUR:
			case EENEMYID.EN_BLTOGRIM:
			case EENEMYID.EN_ACNOROGIA:
			case EENEMYID.EN_LASTBOSS:
			case EENEMYID.EN_TRUELASTBOSS:
			case EENEMYID.EN_TRUELASTBOSS_S:
			case EENEMYID.EN_HADES:
			case EENEMYID.EN_MARDGEAL:
			case EENEMYID.EN_AUGUST:
			case EENEMYID.EN_ACNOROGIA_H:
			case EENEMYID.EN_IRENE:
				return Before_ENEMYID;
		}

		// The input enemy must exist in the enemy master, or reading its CONVERT_ID throws.
		EENEMYID ret = Before_ENEMYID;
		//編成先ID
		EENEMYID convertid = GameManager.Ins.enemyMaster.ENEMYs.Find(e => e.ID == Before_ENEMYID).CONVERT_ID;

		EQUESTID currentQUESTID = saveData.currentDungeon.qUESTID;
		int StarNum = saveData.tmpQuestData.Difficulty.StarNum;
		int curFloor = saveData.currentDungeon.CurrentFloor;

		switch (currentQUESTID)
		{
			//アビスは敵入れ替わり率が変動する

			case EQUESTID.QS_ABYSS:
				// Abyss swaps more often past floor 10, because a lower rate lets more rolls beat
				// the threshold.
				int rate = 0;
				if (curFloor > 10)
					rate = 3;
				else
					rate = 7;

				if (CALBETECRandom.Range(0, 10) > rate)
				{
					// The griffon check relies on the variants lying between GRIFON_FLAME and
					// GRIFON_ETHER in the enum; a roll above 8 gives ELEC, 7–8 ICE, 5–6 FLAME, 3–4
					// WIND, and 2 or less ETHER.
					if (ret == EENEMYID.EN_GRIFON || ret >= EENEMYID.EN_GRIFON_FLAME && ret <= EENEMYID.EN_GRIFON_ETHER)
					{
						int rand = CALBETECRandom.Range(0, 10);
						if (rand > 8)
						{
							ret = EENEMYID.EN_GRIFON_ELEC;
						}
						else if (rand > 6)
						{
							ret = EENEMYID.EN_GRIFON_ICE;
						}
						else if (rand > 4)
						{
							ret = EENEMYID.EN_GRIFON_FLAME;
						}
						else if (rand > 2)
						{
							ret = EENEMYID.EN_GRIFON_WIND;
						}
						else
						{
							ret = EENEMYID.EN_GRIFON_ETHER;
						}

					}
					else if (convertid != EENEMYID.NULL && GameManager.Ins.enemyMaster.ENEMYs.FindIndex(e => e.ID == convertid) != -1)
					{
						// The convert ID is used only when it is not NULL and exists in the enemy
						// master.
						ret = convertid;
					}
				}

				break;

			//ラビリンスは難易度によって敵入れ替わり率が変動する

			case EQUESTID.QS_LABYRINTH:
			case EQUESTID.QS_DEEP_LABYRINTH:
				int labyRate = 0;
				switch (StarNum)
				{
					// More stars lower the threshold and make swaps likelier; star counts outside
					// 0 to 4 leave it at 0.
					case 0:
						labyRate = 10;
						break;
					case 1:
						labyRate = 8;
						break;
					case 2:
						labyRate = 7;
						break;
					case 3:
						labyRate = 6;
						break;
					case 4:
						labyRate = 5;
						break;
				}

				if (CALBETECRandom.Range(0, 10) > labyRate)
				{
					if (ret == EENEMYID.EN_GRIFON || ret >= EENEMYID.EN_GRIFON_FLAME && ret <= EENEMYID.EN_GRIFON_ETHER)
					{
						int rand = CALBETECRandom.Range(0, 10);
						if (rand > 8)
						{
							ret = EENEMYID.EN_GRIFON_ELEC;
						}
						else if (rand > 6)
						{
							ret = EENEMYID.EN_GRIFON_ICE;
						}
						else if (rand > 4)
						{
							ret = EENEMYID.EN_GRIFON_FLAME;
						}
						else if (rand > 2)
						{
							ret = EENEMYID.EN_GRIFON_WIND;
						}
						else
						{
							ret = EENEMYID.EN_GRIFON_ETHER;
						}
					}
					else if (convertid != EENEMYID.NULL && GameManager.Ins.enemyMaster.ENEMYs.FindIndex(e => e.ID == convertid) != -1)
					{
						ret = convertid;
					}
				}

				break;

			//エイプリルフールラビリンスは固定

			case EQUESTID.QS_LABYRINTH_EN:
				// Both event labyrinths use fixed thresholds, 7 here and 2 for the deep one;
				// quests not listed never swap.
				int rate_ape_lab = 7;
				if (CALBETECRandom.Range(0, 10) > rate_ape_lab)
				{
					if (convertid != EENEMYID.NULL && GameManager.Ins.enemyMaster.ENEMYs.FindIndex(e => e.ID == convertid) != -1)
					{
						ret = convertid;
					}
				}
				break;

			//エイプリルフールディープラビリンスは固定

			case EQUESTID.QS_DEEP_LABYRINTH_EN:
				int rate_ape_deeplab = 2;
				if (CALBETECRandom.Range(0, 10) > rate_ape_deeplab)
				{
					if (convertid != EENEMYID.NULL && GameManager.Ins.enemyMaster.ENEMYs.FindIndex(e => e.ID == convertid) != -1)
					{
						ret = convertid;
					}
				}

				break;
		}


		return ret;
	}

	/// <summary>
	/// Only the listed bosses, which include DEATHEYE, can change; any other enemy comes back
	/// unchanged.
	/// </summary>
	public EENEMYID ChangeEnemyBoss(EENEMYID Before_ENEMYID)
	{
		SaveData saveData = GameManager.Ins.GetSaveData();

		if (saveData == null)
		{
			return Before_ENEMYID;
		}
		if (saveData.currentDungeon == null)
		{
			return Before_ENEMYID;
		}
		if (saveData.tmpQuestData == null)
		{
			return Before_ENEMYID;
		}


		EENEMYID ret = Before_ENEMYID;

		switch (Before_ENEMYID)
		{
			case EENEMYID.EN_DEATHEYE:
			case EENEMYID.EN_DERIORA:
			case EENEMYID.EN_DROMANIMA:
			case EENEMYID.EN_EVILOGUR:
			case EENEMYID.EN_BLTOGRIM:
			case EENEMYID.EN_ACNOROGIA:
			case EENEMYID.EN_LASTBOSS:
			case EENEMYID.EN_TRUELASTBOSS:
			case EENEMYID.EN_TRUELASTBOSS_S:
			case EENEMYID.EN_HADES:
			case EENEMYID.EN_MARDGEAL:
			case EENEMYID.EN_AUGUST:
			case EENEMYID.EN_ACNOROGIA_H:
			case EENEMYID.EN_IRENE:
				//編成先ID
				EENEMYID convertid = GameManager.Ins.enemyMaster.ENEMYs.Find(e => e.ID == Before_ENEMYID).CONVERT_ID;

				EQUESTID currentQUESTID = saveData.currentDungeon.qUESTID;
				int StarNum = saveData.tmpQuestData.Difficulty.StarNum;
				int curFloor = saveData.currentDungeon.CurrentFloor;

				//ディープラビリンスで敵入れ替え
				switch (currentQUESTID)
				{
					case EQUESTID.QS_DEEP_LABYRINTH:
					case EQUESTID.QS_DEEP_LABYRINTH_EN:
						// Deep labyrinths above 3 stars take the convert ID without checking that
						// it exists in the master.
						if (StarNum > 3)
						{
							if (convertid != EENEMYID.NULL)
							{
								ret = convertid;

							}
						}
						break;
					case EQUESTID.QS_ABYSS:
						// Early Abyss floors demote DEATHEYE to EVILOGUR and set convertid to
						// EN_ID000.
						if (curFloor < 11 && Before_ENEMYID == EENEMYID.EN_DEATHEYE)
                        {
							ret = EENEMYID.EN_EVILOGUR;
							convertid = EENEMYID.EN_ID000;
						}
						if (curFloor > 15)
						{
							
							float value = 0;
							// A zero max HP skips the division; value then stays 0 and the upgrade
							// below cannot happen.
							if(saveData.charaDatas[0].Hp != 0)
                            {
								value = (float)saveData.charaDatas[0].currentHp / (float)saveData.charaDatas[0].Hp;
							}
							// The lead character must be above 60% HP and win a roll before a boss
							// is upgraded.
							if (value > 0.6f && CALBETECRandom.Range(0, 10) > 3)
							{
								switch (Before_ENEMYID)
								{
									case EENEMYID.EN_DEATHEYE:
										ret = EENEMYID.EN_FLAME_REZARD;
										convertid = EENEMYID.EN_ID000;
										break;

									case EENEMYID.EN_EVILOGUR:
									case EENEMYID.EN_EVILSATAN:
										break;

									case EENEMYID.EN_DROMANIMA:
										ret = EENEMYID.EN_HADES;
										// convertid is reloaded from the new boss, so the floor-30
										// step converts the upgraded boss.
										convertid = GameManager.Ins.enemyMaster.ENEMYs.Find(e => e.ID == ret).CONVERT_ID;
										break;
									case EENEMYID.EN_DERIORA:
										ret = EENEMYID.EN_MARDGEAL;
										convertid = GameManager.Ins.enemyMaster.ENEMYs.Find(e => e.ID == ret).CONVERT_ID;
										break;
									case EENEMYID.EN_BLTOGRIM:
										ret = EENEMYID.EN_IRENE;
										convertid = GameManager.Ins.enemyMaster.ENEMYs.Find(e => e.ID == ret).CONVERT_ID;
										break;
									case EENEMYID.EN_ACNOROGIA:
										ret = EENEMYID.EN_AUGUST;
										convertid = GameManager.Ins.enemyMaster.ENEMYs.Find(e => e.ID == ret).CONVERT_ID;
										break;
									case EENEMYID.EN_LASTBOSS:
										ret = EENEMYID.EN_ACNOROGIA_H;
										convertid = GameManager.Ins.enemyMaster.ENEMYs.Find(e => e.ID == ret).CONVERT_ID;
										break;

								}
							}
						}

						// Past floor 30, any non-NULL convertid wins, so an upgraded DEATHEYE
						// becomes EN_ID000.
						if (curFloor > 30 && convertid != EENEMYID.NULL)
						{
							ret = convertid;
						}

						break;
				}
				break;

		}


		return ret;
	}


    /// <summary>
    /// Clears only the per-floor tips flag; the list of read tips is kept.
    /// </summary>
    public void ClearTipsd()
    {
        _tipsdFloor = false;
    }

	public void SetReadedTips(ESYSTEM_TEXT_LIST_LOCALIZATION_KEY key)
	{
        // Each key is stored once; a key that is already present is ignored.
        if (OnceTipsd.FindIndex(t => t == key) == -1)
        {
            OnceTipsd.Add(key);
        }
    }
}
