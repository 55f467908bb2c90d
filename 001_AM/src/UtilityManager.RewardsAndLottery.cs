/*
 * Rolls quest reward amounts, caps lacrima grants, and runs weighted lotteries that pick a magic
 * reward. HandleRewardType works on the RewardData it is given: the quantity kinds get NUM rolled
 * in place, and the other kinds are only logged. CheckGetLaclimaNum compares the save data's
 * running total for a lacrima id with the current dungeon's MaxLacrima. Choose and ChooseWithMiss
 * turn a list of weights into an index. CheckMagicList calls Choose on the singleton instance
 * twice. The first call picks a rarity tier. The second picks one magic from a filtered pool, and
 * GetNewERARITY steps the tier down while that pool is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public partial class UtilityManager:SingletonMonoBehaviour<UtilityManager>
{
    /// <summary>
    /// 報酬種別ごとの処理
    /// </summary>
    /// <param name="rewardData"></param>
    private void HandleRewardType(QUEST.RewardData rewardData)
    {
        // Only LANTAN, JEWEL, LACRIMA and STATUS change the object, by overwriting rewardData.NUM,
        // so the caller reads the rolled amount afterwards. ITEM, MAGIC and AMULET only log, CHARA
        // does nothing here, and any other kind falls through untouched.
        switch (rewardData.eREWARDTYPE)
        {
            case QUEST.EREWARDTYPE.ITEM:
                UnityEngine.Debug.Log(string.Format("アイテムID/{0}", rewardData.eITEMID));
                break;
            case QUEST.EREWARDTYPE.MAGIC:
                foreach (var item in rewardData.eMAGICIDs)
                {
                    UnityEngine.Debug.Log(string.Format("マジックID/{0}", item));
                }
                break;
            case QUEST.EREWARDTYPE.AMULET:
                UnityEngine.Debug.Log(string.Format("アミュレット/{0}", rewardData.eAMULETID));

                // アミュレットがドロップ当選したら重複しないかチェック
                if (!SingletonMonoBehaviour<AMULET.AmuletEffectManager>.Ins.CheckCurrentAmuletDuplication(rewardData.eAMULETID))
                {
                    // A false result from CheckCurrentAmuletDuplication only writes this log line;
                    // the amulet reward itself is left as it is.
                    UnityEngine.Debug.Log(string.Format("重複したアミュレット{0}", rewardData.eAMULETID));
                }
                break;
            case QUEST.EREWARDTYPE.LANTAN:
                // NUM is drawn from NUMMIN..NUMMAX each time this runs, so calling it again on the
                // same object replaces the earlier roll.
                rewardData.NUM = CALBETECRandom.Range(rewardData.NUMMIN, rewardData.NUMMAX);
                UnityEngine.Debug.Log(string.Format("ランタン/{0}", rewardData.NUM));
                break;
            case QUEST.EREWARDTYPE.JEWEL:
                rewardData.NUM = CALBETECRandom.Range(rewardData.NUMMIN, rewardData.NUMMAX);
                UnityEngine.Debug.Log(string.Format("ジュエル/{0}", rewardData.NUM));
                break;
            case QUEST.EREWARDTYPE.LACRIMA:
                rewardData.NUM = CALBETECRandom.Range(rewardData.NUMMIN, rewardData.NUMMAX);
                UnityEngine.Debug.Log(string.Format("ラクリマ/{0}:{1}", rewardData.eLACRIMAID, rewardData.NUM));
                break;
            case QUEST.EREWARDTYPE.STATUS:
                rewardData.NUM = CALBETECRandom.Range(rewardData.NUMMIN, rewardData.NUMMAX);
                UnityEngine.Debug.Log(string.Format("ステータス/{0}:{1}", rewardData.eLACRIMAID, rewardData.NUM));
                break;
            case QUEST.EREWARDTYPE.CHARA:
                //報酬処理の中で、仲間キャラ化は特別対応になる作り
                break;
        }
    }

    /// <summary>
    /// ラクリマ入手制限がある場合、入手数を変える
    /// </summary>
    public int CheckGetLaclimaNum(LacrimaData lacrimaData)
    {
        // Unless the cap applies, the requested Number is returned unchanged.
        int _num = lacrimaData.Number;
        SaveData gsd = GameManager.Ins.GetSaveData();
        // The save data's entry with the same eLACRIMAID supplies the total already obtained for
        // this lacrima.
        var _pregetLacrima = gsd.lacrimaDatas.Find(ld => ld.eLACRIMAID == lacrimaData.eLACRIMAID);
        // Example: MaxLacrima 10, total 7, Number 5 gives 10 < 12, so the grant is capped; with
        // Number 3 the test is 10 < 10, false, and 3 is kept.
        if (gsd.currentDungeon.QuestDetails.MaxLacrima < _pregetLacrima.TotalLacrimaNum + lacrimaData.Number)
        {
            UnityEngine.Debug.Log("ラクリマ入手制限あり 制限数：" + gsd.currentDungeon.QuestDetails.MaxLacrima.ToString() + "トータル入手数:" + _pregetLacrima.TotalLacrimaNum.ToString() + "入手予定数" + lacrimaData.Number.ToString());
            // この時点で上限キャップ
            if (gsd.currentDungeon.QuestDetails.MaxLacrima <= _pregetLacrima.TotalLacrimaNum)
            {
                // Once the total has reached or passed the cap, the grant becomes 1 rather than 0.
                _num = 1;
            }
            // この時点ではまだ余裕がある
            else
            {
                // Grants only the remaining headroom; with max 10 and total 7 this returns 3,
                // bringing the total exactly to the cap.
                _num = gsd.currentDungeon.QuestDetails.MaxLacrima - _pregetLacrima.TotalLacrimaNum;
            }
        }
        else
        {
            UnityEngine.Debug.Log("ラクリマ入手制限なし 制限数：" + gsd.currentDungeon.QuestDetails.MaxLacrima.ToString() + "トータル入手数:" + _pregetLacrima.TotalLacrimaNum.ToString() + "入手予定数" + lacrimaData.Number.ToString());
        }

        return _num;
    }

    /// <summary>
    /// 魔法抽選の為の抽選処理
    /// </summary>
    /// <param name="probs"></param>
    /// <returns>Lotの何番目ですよー</returns>
    public int Choose(List<float> probs)
    {
        // Weights need not sum to 1; the draw is scaled by their total instead.
        float total = 0f;

        foreach(float p in probs) {
            total += p;
        }
        // rnd lands in the range 0..total, so each index's chance is its weight divided by total.
        float rnd = CALBETECRandom.Range(0f, 1f) * total;
        UnityEngine.Debug.Log("Choose Random.Range  rnd"+ rnd);
        // Subtracts each weight until rnd falls inside one. Example: weights [2,3,5], rnd 6.5
        // becomes 4.5, then 1.5, and 1.5 < 5 returns index 2.
        for (int i = 0; i < probs.Count; i++)
        {
            if (rnd < probs[i])
            {
                return i;
            }
            else
            {
                rnd -= probs[i];
            }
        }
        // Reached when no strict test passes, for instance when all weights are 0 (rnd stays 0),
        // which returns the last index; an empty list returns -1.
        return probs.Count-1;
    }


   /// <summary>
   /// RareMiss発生時に-1を返却してくれる、魔法抽選処理
   /// </summary>
   /// <param name="probabilities"></param>
   /// <param name="missrate"></param>
   /// <returns></returns>
    public int ChooseWithMiss(List<float> probabilities, float missrate = 0.0f)
    {
        // The total of the weights is the upper bound of the later weighted draw.
        float sumWeight = 0.0f;
        foreach (float weitht in probabilities)
        {
            sumWeight += weitht;
        }

        // ミス判定（missRateの確率でミス）
        float missValue = CALBETECRandom.Range(0f, 1f);
        
        // The miss check uses its own draw before any weighted draw; with the default missrate of
        // 0, no draw from 0 upward passes the strict test.
        if (missValue < missrate)
        {
            return -1;
        }

        // 通常の重み抽選
        float value = CALBETECRandom.Range(0.0f, sumWeight);
        // Uses a running sum rather than subtraction. Example: weights [2,3,5], value 4 gives sums
        // 2 and 5, and 4 < 5 returns 1. If value reaches the full sum, the method returns 0, not
        // the last index as Choose does.
        float sumProb = 0.0f;
        for (int i = 0; i < probabilities.Count; ++i)
        {
            sumProb += probabilities[i];
            if (value < sumProb)
            {
                return i;
            }
        }

        // 通常は到達しない
        return 0;
    }

    /// <summary>
    /// SR+以上の最終Lot前の魔法当選と最終Lotアミュレット当選によるMagicSlotData作成
    /// </summary>
    /// <param name="charaData"></param>
    /// <param name="eQUESTID"></param>
    /// <param name="rewardMagicDiff"></param>
    /// <param name="NOTMAGICs"></param>
    /// <param name="difficulty"></param>
    /// <returns></returns>
    public MAGIC.MagicSlotData CheckMagicList(CHAR.CharaData charaData, QUEST.EQUESTID eQUESTID, QUEST.RewardMagicDiff rewardMagicDiff = null, List<MAGIC.EMAGICID> NOTMAGICs = null, DIFF.Difficulty difficulty = null)
    {
        QUEST.Quest questMaster = GameManager.Ins.questMaster.Quests.Find(mg => mg.ID == eQUESTID);
        MAGIC.MagicSlotData newMagicData = new MAGIC.MagicSlotData();
        MAGIC.ExMagic exMagic = new MAGIC.ExMagic();
        List<QUEST.RarityLot> RARITY_Lots = new List<QUEST.RarityLot>();

        // Keeps the system rarity lots in their order and swaps in the first lot of the same
        // RARITY from rewardMagicDiff when there is one, so RARITY_Lots has one entry per system
        // lot.
        _systemVariableMaster.ScreenReward.rarityLots.ForEach(r =>
        {
            QUEST.RarityLot replaceRarityLot = null;
            if (rewardMagicDiff != null)
            {
                replaceRarityLot = rewardMagicDiff.RARITY_Lots.Find(a => a.RARITY == r.RARITY);
            }
            if (replaceRarityLot != null)
            {
                UnityEngine.Debug.Log("@-----クエストマスタのRARITY_Lotsが追加されました" + replaceRarityLot.RARITY.ToString());
                RARITY_Lots.Add(replaceRarityLot);
            }
            else //置き換えがない場合は、システムマスタのRARITY_Lotになる
            {
                UnityEngine.Debug.Log("@-----システムマスタのRARITY_Lotsが追加されました" + r.RARITY.ToString());
                RARITY_Lots.Add(r);
            }

        });

        List<float> mtable = new List<float>();

        RARITY_Lots.ForEach(it =>
        {
            // Each lot's weight comes from systemLotProbs by its eLOT, and mtable stays
            // index-aligned with RARITY_Lots so cresult indexes it directly.
            float Prob = _systemVariableMaster.ScreenReward.systemLotProbs.Find(sl => sl.eLOT == it.eLOT).PROB;
            mtable.Add(Prob);
        });
        int cresult = SingletonMonoBehaviour<UtilityManager>.Ins.Choose(mtable);
        MAGIC.ERARITY RANDOM_RARITY = (RARITY_Lots[cresult].RARITY);
        UnityEngine.Debug.Log("@-----eRARITYが確定しました" + RANDOM_RARITY.ToString());

        List<QUEST.MagicLot> SELECTMAGICs = new List<QUEST.MagicLot>();
        // _magicMaster is filled from GameManager on first use and kept for later calls.
        if (_magicMaster == null)
            _magicMaster = GameManager.Ins.magicMaster;

        bool retry;
        do
        {
            // Builds the pool from magics of the current rarity. A magic is skipped if it belongs
            // to another character (CH_None counts as shared), is listed in NOT_REWARDs or
            // NOTMAGICs, or fails any of the Is_ checks. MG_ExLeo is always skipped.
            foreach (var magic in _magicMaster.MAGICs)
            {
                if (RANDOM_RARITY == magic.RARITY)
                {
                    //該当レアリティの
                    //魔法IDを取得する

                    if (magic.eCHARAID != charaData.PlayerData.eCHARAID && magic.eCHARAID != CHAR.ECHARAID.CH_None)//ステータスを見て、なかったら排除
                    {
                        UnityEngine.Debug.Log("*-----キャラのでもないし、ノンでもないで除外されました" + magic.ID.ToString());
                        continue;
                    }
                    else if (rewardMagicDiff != null && rewardMagicDiff.NOT_REWARDs.FindIndex(q => q == magic.ID) != -1)
                    {
                        UnityEngine.Debug.Log("@-----NOT_REWARDsで除外されました" + magic.ID.ToString());
                        continue;
                    }
                    else if (Is_RankRewardMagic(magic.ID))
                    {
                        UnityEngine.Debug.Log("@-----Rank Reward未解放魔法として除外されました" + magic.ID.ToString());
                        continue;
                    }
                    else if (Is_MagicClearCut(magic))
                    {
                        UnityEngine.Debug.Log("@-----シナリオクリア系として除外されました" + magic.ID.ToString());
                        continue;
                    }
                    else if (magic.ID == MAGIC.EMAGICID.MG_ShitienRyuNoChikara_1 && Is_SeventhMagic())
                    {
                        UnityEngine.Debug.Log("@-----七炎竜の力の魔法として除外されました" + magic.ID.ToString());
                        continue;
                    }
                    else if (magic.ID == MAGIC.EMAGICID.MG_SUMMON_KING && Is_King())
                    {
                        UnityEngine.Debug.Log("@-----星王の魔法として除外されました" + magic.ID.ToString());
                        continue;
                    }
                    else if (magic.ID == MAGIC.EMAGICID.MG_ExLeo)
                    {
                        continue;
                    }
                    else if (Is_Mode(magic.ID))
                    {
                        //モード変研に関わるものは出させない
                        UnityEngine.Debug.Log("@-----モード系の魔法として除外されました" + magic.ID.ToString());
                        continue;
                    }
                    else if (NOTMAGICs != null && NOTMAGICs.FindIndex(q => q == magic.ID) != -1)
                    {
                        UnityEngine.Debug.Log("@-----NOT_REWARDsで除外されました" + magic.ID.ToString());
                        continue;
                    }
                    else
                    {
                        // Counts how many copies of this magic the character already holds; an
                        // ACQUISITION_LIMIT_NUM of 0 means no limit, and with a limit of 2 and 2
                        // held the magic is skipped.
                        int hitCount = charaData.PlayerData.currentLacryma.MagicList.Count(mg => mg.EMAGICID == magic.ID);
                        if (magic.ACQUISITION_LIMIT_NUM != 0 && hitCount >= magic.ACQUISITION_LIMIT_NUM)
                        {
                            UnityEngine.Debug.Log("入手数をオーバーしている");
                            continue;
                        }

                        QUEST.MagicLot p = new QUEST.MagicLot();
                        p.MAGICID = magic.ID;
                        // Every candidate starts at weight 1. A matching MAGIC_Lots entry adds its
                        // lot's system PROB; with a PROB of 4 the weight is 5, making it five
                        // times as likely as an unboosted candidate.
                        p.PROB = 1f;

                        if (rewardMagicDiff != null)// プラスがある場合、それだけ確率を上げておく
                        {
                            QUEST.MagicLot m_magiclot = rewardMagicDiff.MAGIC_Lots.Find(m => m.MAGICID == magic.ID);
                            if (m_magiclot != null)
                            {
                                UnityEngine.Debug.Log("@-----rewardMagicDiffのMAGIC_Lotsで確率アップしました" + magic.ID.ToString());
                                p.PROB = p.PROB + _systemVariableMaster.ScreenReward.systemLotProbs.Find(sl => sl.eLOT == m_magiclot.eLOT).PROB;
                            }
                        }

                        SELECTMAGICs.Add(p);
                    }
                }

            }
            UnityEngine.Debug.Log("★最終的に魔法SELECTMAGICsの母数が決まる" + SELECTMAGICs.Count.ToString());

            //　もしなければ、レアリティを下げて、再試行する
            retry = SELECTMAGICs.Count == 0 && RANDOM_RARITY != MAGIC.ERARITY.COMMON;
            if (retry)
            {
                UnityEngine.Debug.Log("現在のレアリティで魔法が発見できなかったのでレアリティを下げて、再試行します " + RANDOM_RARITY.ToString());
                // Steps down one tier, for example LEGEND to ULTRARARE; the full rule is in
                // GetNewERARITY.
                RANDOM_RARITY = GetNewERARITY(RANDOM_RARITY);
            }
        } while (retry);

        // Null is returned when no candidate was found even at COMMON, or at the starting tier if
        // that was already COMMON, so callers must handle it.
        if (SELECTMAGICs.Count == 0)
        {
            return null;
        }

        List<float> ftable = new List<float>() { };
        SELECTMAGICs.ForEach(it =>
        {
            float Prob = it.PROB;
            ftable.Add(Prob);
        });
        // The second draw picks among the pool's weights; fresult indexes SELECTMAGICs.
        int fresult = SingletonMonoBehaviour<UtilityManager>.Ins.Choose(ftable);

        if (difficulty != null)
        {
            MAGIC.Magic randomMagic = GameManager.Ins.magicMaster.MAGICs.Find(mg => mg.ID == SELECTMAGICs[fresult].MAGICID);
            var m_singular = new List<DIFF.Singular>();
            // The difficulty's Singular entries are copied field by field into new objects, so
            // SelectSingular and SetExMagic receive a fresh list and fresh entries rather than
            // difficulty.Singular's own.
            foreach (DIFF.Singular s in difficulty.Singular)
            {
                DIFF.Singular ds = new DIFF.Singular();
                ds.eSINGULAR = s.eSINGULAR;
                ds.Prob = s.Prob;
                ds.MaxExValue = s.MaxExValue;
                ds.MinExValue = s.MinExValue;
                m_singular.Add(ds);
            }
            if (m_singular.Count != 0)
            {
                SingletonMonoBehaviour<UtilityManager>.Ins.SelectSingular(m_singular, randomMagic, false, null, false);
            }

            if (m_singular.Count != 0)
            {
                SetExMagic(m_singular, newMagicData, randomMagic, false, difficulty.SingularRate);
            }
        }

        // The magic id is set last, after any ExMagic data has been written to newMagicData.
        newMagicData.EMAGICID = SELECTMAGICs[fresult].MAGICID;

        return newMagicData;
    }

    /// <summary>
    /// 0件時のリトライ用のRARITYを返却してくれる箇所。
    /// </summary>
    /// <param name="currentERARITY"></param>
    /// <returns></returns>
    private MAGIC.ERARITY GetNewERARITY(MAGIC.ERARITY currentERARITY)
    {
        // LEGEND goes to ULTRARARE, ULTRARARE to SUPERRARE and SUPERRARE to RARE; every other
        // value, including RARE and COMMON, returns COMMON.
        if (currentERARITY == MAGIC.ERARITY.LEGEND)
        {
            return MAGIC.ERARITY.ULTRARARE;
        }
        else if (currentERARITY == MAGIC.ERARITY.ULTRARARE)
        {
            return MAGIC.ERARITY.SUPERRARE;
        }
        else if (currentERARITY == MAGIC.ERARITY.SUPERRARE)
        {
            return MAGIC.ERARITY.RARE;
        }
        else
        {
            return MAGIC.ERARITY.COMMON;
        }
    }
}
