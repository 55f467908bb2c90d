/*
 * Holds a player's deck zones and lacryma slots, and copies a master Chara into them.
 * PlayerDataInit copies a Chara's stats, starting hand, magic and amulets into currentLacryma,
 * clearing its old abilities. MakeAbilityMatrix then sorts the Chara's initial abilities by level
 * into five pools. When a clear flag is set it may add random extras, trims each pool to a fixed
 * size at random and fills ability slots 1 to 25. SetFlexChain runs last and overwrites a few of
 * those slots with flex chain abilities. The UID helpers give the next free id as the current
 * maximum plus one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CHAR
{
	//プレイヤー情報クラス
	[System.Serializable]
	public class PlayerData
	{
		public ECHARAID eCHARAID;
		public STATUSTABLE.ESTATUSTABLEID ESTATUSTABLEID;
		public ABILITYTABLE.EABILITYTABLEID EABILITYTABLEID;
		public List<MAGIC.MagicSlotData> CurrentDeck;
		public List<MAGIC.MagicSlotData> TmpDeck;
		public List<AMULET.EAMULETID> EAMULETIDs;
		public int StorageLacryma;
		private bool _flex_lv2;
		private bool _flex_lv3;
		private bool _flex_lv4;

		//カード山札
		public List<MAGIC.MagicSlotData> HandCard = new();
		//墓地
		public List<MAGIC.MagicSlotData> CemeteryZone = new();
		//除外領域
		public List<MAGIC.MagicSlotData> BanishZone = new();
		//ストレージ状態の魔石のリスト
		public List<MemoryLacryma> memoryLacrymas = new();
		//現在装備の魔石保持(ゲーム中UID増やす為に基本的にこれを見るように)
		public MemoryLacryma currentLacryma = new();


		/// <summary>
		/// Next magic UID in the equipped lacryma: the largest UID plus one, or 0 when it has no
		/// magic. For example UIDs 0, 1 and 4 give 5, so gaps are never refilled.
		/// </summary>
		public int GetMagicUid()
		{
			if (currentLacryma.MagicList.Count == 0)
			{
				return 0;
			}
			return currentLacryma.MagicList.Max(mx => mx.UID) + 1;
		}


		/// <summary>
		/// Same scheme over the stored lacrymas: the largest UID plus one, or 0 when none are
		/// stored.
		/// </summary>
		public int GetMemoryLacrymaUid()
		{
			if (memoryLacrymas.Count == 0)
			{
				return 0;
			}
			return memoryLacrymas.Max(mx => mx.UID) + 1;
		}

		/// <summary>
		/// Rewrites currentLacryma in place from the master character: its base stats, a fresh
		/// four-slot hand, cleared abilities and matrices, rebuilt magic list and cleared book
		/// cover. The ability grid is not built here; MakeAbilityMatrix does that separately.
		/// </summary>
		public void PlayerDataInit(Chara chara)
		{
			eCHARAID = chara.ID;

			//ストレージのレーシュをセット
			StorageLacryma = chara.MEMORY;

			currentLacryma.Hp = chara.HP;
			currentLacryma.Mp = chara.MP;
			currentLacryma.MpGain = chara.MPGAIN;
			currentLacryma.Atk = chara.ATK;
			currentLacryma.Def = chara.DEF;
			currentLacryma.Spd = chara.SPD;
			currentLacryma.Luc = chara.LUC;

			//初期手札キャラクター毎
			HandCard.Clear();
			// The starting hand is four slots, one per command direction, each with only its
			// direction set.
			setMagic(COMDATA.COMMANDID.TOP, HandCard);
			setMagic(COMDATA.COMMANDID.RIGHT, HandCard);
			setMagic(COMDATA.COMMANDID.BOTTOM, HandCard);
			setMagic(COMDATA.COMMANDID.LEFT, HandCard);

			//能力を削除
			currentLacryma.AbilityIds.Clear();
			currentLacryma.AbilityMatrices.Clear();
			//魔法リストを削除
			int id = 0;
			// uid stays 0 while MagicList is empty. Once entries exist, each new slot takes the
			// current maximum UID plus one, so it does not clash with existing slots.
			int uid = 0;
			currentLacryma.MagicList.Clear();
			chara.MAGIC_LIST.ForEach(m =>
			{
				MAGIC.MagicSlotData magicSlotData = new MAGIC.MagicSlotData();
				if (currentLacryma.MagicList != null && currentLacryma.MagicList.Count() > 0)
				{
					uid = currentLacryma.MagicList.Max(mx => mx.UID) + 1;
				}

				magicSlotData.UID = uid;
				magicSlotData.EMAGICID = m;
				GameManager.Ins.GetSaveData().SetMagic(currentLacryma, magicSlotData);
				id++;
			});
			// A new list is built, so later changes to the player's amulets do not change the
			// master Chara's list.
			EAMULETIDs = new List<AMULET.EAMULETID>(chara.EAMULETIDs);

			currentLacryma.bookCover.eMAGICIDs.Clear();
			currentLacryma.bookCover.EABILITIDs.Clear();

			ESTATUSTABLEID = chara.ESTATUSTABLEID;
			EABILITYTABLEID = chara.EABILITYTABLEID;
		}

		/// <summary>
		/// Replaces the equipped lacryma with the stored one whose slotNo equals slot. If none
		/// matches, List.Find returns the type's default value.
		/// </summary>
		public void LoadMemoryLacryma(int slot)
		{
			currentLacryma = memoryLacrymas.Find(ml => ml.slotNo == slot);
		}

		/// <summary>
		/// Appends a new slot to the given list with only its command direction set.
		/// </summary>
		public void setMagic(COMDATA.COMMANDID cOMMANDID, List<MAGIC.MagicSlotData> slotDatas)
		{
			MAGIC.MagicSlotData magicSlotData = new MAGIC.MagicSlotData();

			magicSlotData.cOMMANDID = cOMMANDID;

			slotDatas.Add(magicSlotData);
		}


		/// <summary>
		/// Returns at once when the character has no initial abilities. In that case no slots are
		/// added and SetFlexChain is not run.
		/// </summary>
		public void MakeAbilityMatrix(Chara chara, bool spflg = false)
		{
			if (chara.eABILITIEs == null)
			{
				return;
			}
			if (chara.eABILITIEs.Count == 0)
			{
				return;
			}
			Debug.Log("AbilityMatrix:" + chara.NAME);
			List<ABILITY.EABILITID> upAbis = new List<ABILITY.EABILITID>();
			List<ABILITY.EABILITID> buffAbis = new List<ABILITY.EABILITID>();
			List<ABILITY.EABILITID> specialAbis = new List<ABILITY.EABILITID>();
			List<ABILITY.EABILITID> lessAbis = new List<ABILITY.EABILITID>();
			List<ABILITY.EABILITID> upAbis2 = new List<ABILITY.EABILITID>();

			foreach (ABILITY.EABILITID EAB in chara.eABILITIEs)
			{
				Debug.Log(chara.ID.ToString() + EAB.ToString());
				ABILITY.Ability ability = GameManager.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == EAB);
				// Sorting by level: level 0 adds AB_FLEX_CHAIN_00 to upAbis instead of itself.
				// Levels 1 to 4 go to buffAbis, specialAbis, lessAbis and upAbis2. FLEX_COMBO_PLUS
				// abilities and any other level are dropped.
				var abLv = ability.LV;
				if (ability.eVALUTYPE != ABILITY.EABILITYTYPE.FLEX_COMBO_PLUS)
				{
					switch (abLv)
					{
						case 0:
							upAbis.Add(ABILITY.EABILITID.AB_FLEX_CHAIN_00);
							break;
						case 1:
							buffAbis.Add(EAB);
							break;
						case 2:
							specialAbis.Add(EAB);
							break;
						case 3:
							lessAbis.Add(EAB);
							break;
						case 4:
							upAbis2.Add(EAB);
							break;
					}
				}
			}
			// Each flag turns its run of rolls into first-success-wins. At most one of the six
			// plus extras and at most one of the six Red extras is added per call, though every
			// roll is still made.
			bool plusflg = false;
			bool redFlg = false;
			if (UtilityManager.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_M00) == true)
			{
				if (CALBETECRandom.Range(0, 10) > 7)
				{
					plusflg = true;
					specialAbis.Add(ABILITY.EABILITID.AB_BUFF_ATK_GAIN_Start);
				}
				if (CALBETECRandom.Range(0, 10) > 7 && plusflg == false)
				{
					plusflg = true;
					specialAbis.Add(ABILITY.EABILITID.AB_BUFF_DEF_GAIN_Start);
				}
				if (CALBETECRandom.Range(0, 10) > 7 && plusflg == false)
				{
					plusflg = true;
					specialAbis.Add(ABILITY.EABILITID.AB_BUFF_CRITICAL_GAIN_Start);
				}
				if (CALBETECRandom.Range(0, 10) > 7 && plusflg == false)
				{
					plusflg = true;
					lessAbis.Add(ABILITY.EABILITID.AB_BUFF_CHAINFX_GAIN_Start);
				}
				if (CALBETECRandom.Range(0, 10) > 7 && plusflg == false)
				{
					plusflg = true;
					upAbis2.Add(ABILITY.EABILITID.AB_BUFF_CRITFX_GAIN_Start);
				}
				if (CALBETECRandom.Range(0, 10) > 7 && plusflg == false)
				{
					plusflg = true;
					upAbis2.Add(ABILITY.EABILITID.AB_CHAIN_HAND_BOOST);
				}
				if (CALBETECRandom.Range(0, 10) > 5)
				{
					// AB_UPGRADE_UP01 is added only when buffAbis does not already hold
					// AB_BUFF_ATK_Start.
					if (buffAbis.FindIndex(a => a == ABILITY.EABILITID.AB_BUFF_ATK_Start) == -1)
					{
						buffAbis.Add(ABILITY.EABILITID.AB_UPGRADE_UP01);
					}
				}
				if (CALBETECRandom.Range(0, 10) > 8)
				{
					upAbis2.Add(ABILITY.EABILITID.AB_UPGRADE_UP03);
				}
				if (CALBETECRandom.Range(0, 10) > 7)
				{
					redFlg = true;
					buffAbis.Add(ABILITY.EABILITID.AB_BUFF_ATK_Red);
				}
				if (CALBETECRandom.Range(0, 10) > 7 && redFlg == false)
				{
					redFlg = true;
					buffAbis.Add(ABILITY.EABILITID.AB_BUFF_DEF_Red);
				}
				if (CALBETECRandom.Range(0, 10) > 7 && redFlg == false)
				{
					redFlg = true;
					buffAbis.Add(ABILITY.EABILITID.AB_BUFF_CRITICAL_Red);
				}
				if (CALBETECRandom.Range(0, 10) > 7 && redFlg == false)
				{
					redFlg = true;
					buffAbis.Add(ABILITY.EABILITID.AB_BUFF_CRITFX_Red);
				}
				if (CALBETECRandom.Range(0, 10) > 7 && redFlg == false)
				{
					redFlg = true;
					buffAbis.Add(ABILITY.EABILITID.AB_BUFF_CHAINFX_Red);
				}
				if (CALBETECRandom.Range(0, 10) > 7 && redFlg == false)
				{
					redFlg = true;
					buffAbis.Add(ABILITY.EABILITID.AB_BUFF_DODGE_Red);
				}
				if (CALBETECRandom.Range(0, 10) > 7)
				{
					upAbis2.Add(ABILITY.EABILITID.AB_REDRAW_PLUS);
				}
			}
			//リストをランダム化
			upAbis = AbilityShufful(upAbis, 1);
			buffAbis = AbilityShufful(buffAbis, 4);
			specialAbis = AbilityShufful(specialAbis, 8);
			lessAbis = AbilityShufful(lessAbis, 8);
			upAbis2 = AbilityShufful(upAbis2, 4);

			// Read row by row as a 5x5 grid, the corners take upAbis2, the center takes upAbis,
			// and its four side neighbours take buffAbis. The cells beside the corners take
			// lessAbis, and the rest take specialAbis. Every i from 1 to 25 is listed, so the
			// default branch is not reached.
			for (int i = 1; i < 26; i++)
			{
				switch (i)
				{
					case 1:
					case 5:
					case 21:
					case 25:
						CreateMatrix(currentLacryma, upAbis2, i);
						break;
					case 2:
					case 4:
					case 6:
					case 10:
					case 16:
					case 20:
					case 22:
					case 24:
						CreateMatrix(currentLacryma, lessAbis, i);
						break;
					case 3:
					case 7:
					case 9:
					case 11:
					case 15:
					case 17:
					case 19:
					case 23:
						CreateMatrix(currentLacryma, specialAbis, i);
						break;
					case 8:
					case 12:
					case 14:
					case 18:
						CreateMatrix(currentLacryma, buffAbis, i);
						break;
					case 13:
						CreateMatrix(currentLacryma, upAbis, i);
						break;
					default:
						Debug.Log("生成されないインデックス" + i);
						break;
				}
			}

			// Must follow the loop above, because it overwrites the IDs of matrices that are
			// already in the grid.
			SetFlexChain();
			Debug.Log(chara.ID.ToString() + "完了");
		}

		private void SetFlexChain()
		{
			// One pattern is picked for the whole grid. Any value other than 0 to 3 uses the
			// default pattern. Each pattern replaces three slots, or four in the default (3, 11,
			// 15, 23), with flex chain abilities. For example, pattern 1 rewrites slots 9, 17 and
			// 25.
			var chainPattern = CALBETECRandom.Range(0, 5);
			foreach (ABILITY.AbilityMatrix matrix in currentLacryma.AbilityMatrices)
			{
				switch (chainPattern)
				{
					case 0:
						switch (matrix.MATRIX_ID)
						{
							case 5:
								matrix.ID = ABILITY.EABILITID.AB_FLEX_CHAIN_02;
								break;
							case 7:
								matrix.ID = ABILITY.EABILITID.AB_FLEX_CHAIN_03;
								break;
							case 19:
								matrix.ID = ABILITY.EABILITID.AB_FLEX_CHAIN_04;
								break;
						}
						break;
					case 1:
						switch (matrix.MATRIX_ID)
						{
							case 9:
								matrix.ID = ABILITY.EABILITID.AB_FLEX_CHAIN_03;
								break;
							case 17:
								matrix.ID = ABILITY.EABILITID.AB_FLEX_CHAIN_04;
								break;
							case 25:
								matrix.ID = ABILITY.EABILITID.AB_FLEX_CHAIN_02;
								break;
						}
						break;
					case 2:
						switch (matrix.MATRIX_ID)
						{
							case 1:
								matrix.ID = ABILITY.EABILITID.AB_FLEX_CHAIN_02;
								break;
							case 9:
								matrix.ID = ABILITY.EABILITID.AB_FLEX_CHAIN_03;
								break;
							case 17:
								matrix.ID = ABILITY.EABILITID.AB_FLEX_CHAIN_04;
								break;
						}
						break;
					case 3:
						switch (matrix.MATRIX_ID)
						{
							case 7:
								matrix.ID = ABILITY.EABILITID.AB_FLEX_CHAIN_03;
								break;
							case 19:
								matrix.ID = ABILITY.EABILITID.AB_FLEX_CHAIN_04;
								break;
							case 21:
								matrix.ID = ABILITY.EABILITID.AB_FLEX_CHAIN_02;
								break;
						}
						break;
					default:
						switch (matrix.MATRIX_ID)
						{
							case 3:
								matrix.ID = ABILITY.EABILITID.AB_FLEX_CHAIN_03;
								break;
							case 11:
								matrix.ID = ABILITY.EABILITID.AB_FLEX_CHAIN_01;
								break;
							case 23:
								matrix.ID = ABILITY.EABILITID.AB_FLEX_CHAIN_02;
								break;
							case 15:
								matrix.ID = ABILITY.EABILITID.AB_FLEX_CHAIN_04;
								break;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Draws count entries at random without replacement and removes each one from abis, so the
		/// caller's list is consumed. For example, a pool of 6 with count 4 returns 4 entries and
		/// leaves 2 behind, and those 2 are dropped because the caller replaces its variable.
		/// </summary>
		private List<ABILITY.EABILITID> AbilityShufful(List<ABILITY.EABILITID> abis, int count)
		{
			List<ABILITY.EABILITID> tmpEAB = new();
			for (int i = 0; i < count; i++)
			{
				var rdm = CALBETECRandom.Range(0, abis.Count);
				tmpEAB.Add(abis[rdm]);
				abis.RemoveAt(rdm);
			}
			return tmpEAB;
		}


		/// <summary>
		/// Takes the first remaining id from an already shuffled pool and assigns it to matrix slot
		/// id. A null or empty pool adds nothing, so the grid can end up with fewer than 25
		/// matrices.
		/// </summary>
		private void CreateMatrix(MemoryLacryma lacryma, List<ABILITY.EABILITID> eABILITIDs, int id)
		{
			if (eABILITIDs != null)
			{
				if (eABILITIDs.Count > 0)
				{
					ABILITY.AbilityMatrix matrix = new ABILITY.AbilityMatrix();
					matrix.ID = eABILITIDs[0];
					eABILITIDs.RemoveAt(0);
					matrix.MATRIX_ID = id;

					lacryma.AbilityMatrices.Add(matrix);
				}
			}
		}
	}

	//マスターキャラ
	[System.Serializable]
	public class Chara
	{
		public ECHARAID ID;                 //ネームスペースCHARA defineによる定義
		public COMDATA.EELEMENT ELEMENT;    //属性
		public GUILD.EGUILDID GUILDID;      //ギルドID
		public string NAME;                 //名前
		/// <summary>
		/// Copied into PlayerData.StorageLacryma by PlayerDataInit.
		/// </summary>
		public int MEMORY = 3;              //魔力　デッキ記録最大数
		public bool PLAYABLEFLG;            //使用可能フラグ
		public string DESCRIPTION;          //説明文
		//キャラクターステータス
		public int HP;
		public int MP;
		public int MPGAIN;
		public int ATK;
		public int DEF;
		public int SPD;
		public int LUC;

		//キャラクターステータス(グロースパーセント)
		public float G_HP;
		public float G_MP;
		public float G_MPGAIN;
		public float G_ATK;
		public float G_DEF;
		public float G_SPD;
		public float G_LUC;

		/// <summary>
		/// Input to MakeAbilityMatrix, where each entry's LV chooses its pool. A null or empty list
		/// means no grid is built.
		/// </summary>
		public List<ABILITY.EABILITID> eABILITIEs;      //初期配置能力リスト
		/// <summary>
		/// PlayerDataInit turns each entry into a magic slot in currentLacryma with a fresh UID.
		/// </summary>
		public List<MAGIC.EMAGICID> MAGIC_LIST;         //キャラクター毎、登録必須のマジックリスト
		public List<DeckBosnuTable> DECKBONUSs;         //キャラクター毎デッキにセットされた時の専用ボーナスの条件、

		public List<COMDATA.WeakCrush> WEAKCRUSHs = new();        //弱点打撃リスト
		public List<COMDATA.WeakElement> WEAKELEMENTs = new();    //弱点属性リスト

		public Sprite IMGFACE;                          //表情差分(スプライトが既に顔アイコンのみの場合は全部ここに)
		public Sprite SLOTIMGFACE;                      //纏墨装着時のフェイス差分
		public Sprite IMGBODY;                          //立姿差分(スプライトに体と顔がある場合、使用)
		public Sprite IMGPIECE;                         //魔石用のやつ
		[Header("加入時の初期アミュレットセット")]
		public List<AMULET.EAMULETID> EAMULETIDs;       //アミュレットセット

		public STATUSTABLE.ESTATUSTABLEID ESTATUSTABLEID;

		public ABILITYTABLE.EABILITYTABLEID EABILITYTABLEID;

		public RuntimeAnimatorController ANIMATOR_CONTROLLER;  //アニメーションはここで登録された物によるのでファイル名に注意
		public RuntimeAnimatorController ANIMATOR_CONTROLLER_SUB;
		[Header("勝利ポーズランダムトリガー")]
		public List<string> WinTriggers;                //勝利ポーズ
		[Header("焚き火ランダムトリガー")]
		public List<string> BonfireTriggers;            //焚き火ポーズ
		public MAGIC.EMAGICID NormalAttackID;

		//フレーバーテキスト
		//戦闘開始前、ボス
		public List<string> TALK_BATTLE_READYs = new();
		public List<string> TALK_BATTLE_READYBOSSs = new();
		//直接攻撃を行う魔法使用
		public List<string> TALK_BATTLE_ATTACKs = new();
		//直接攻撃を行わない魔法使用
		public List<string> TALK_BATTLE_SUPPORTs = new();
		public List<string> TALK_BATTLE_SUPPORTHXs = new();
		//ダメージを受けた
		public List<string> TALK_BATTLE_DAMAGEs = new();
		//被ダメージが小さかった
		public List<string> TALK_BATTLE_COOLs = new();
		//撃破された
		public List<string> TALK_BATTLE_DEATHs = new();
		//魔石に入る前
		public List<string> TALK_BATTLE_FINISHs = new();
		//戦闘に勝利
		public List<string> TALK_BATTLE_WINs = new();
		public List<string> TALK_BATTLE_SELFs = new();
		//魔法発動クール経過中に魔法発動宣言
		public List<string> TALK_BATTLE_MAGICSTARTs = new();
		//コンボ数２以上
		public List<string> TALK_BATTLE_LINKs = new();
	}

	/// <summary>
	/// One deck bonus condition for Chara.DECKBONUSs, made of a level, a bonus id and a card count.
	/// </summary>
	[System.Serializable]
	public class DeckBosnuTable
	{
		public int Lv;
		public DECK.EDECKBONUSID eDECKBONUSID;
		public int CardCount;
	}
}
