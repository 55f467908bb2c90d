/*
 * Data containers for the reward flow. RewardSave tracks one reward entry: its UI object, what it
 * grants (type, magic list, item, amulet, ability and so on) and its flags. RewardManager_In is
 * the input for a reward run, and its EndEvent is never null at creation. RewardSaveResume bundles
 * both objects so that a run can be rebuilt.
 */
using System.Collections.Generic;
using CHAR;
using COMDATA;
using SYS;
using MAGIC;
using QUEST;
using UnityEngine;
using ABILITY;
using UnityEngine.Events;
using AMULET;
using CUT;
public class RewardSave
{
    //最初の意味合いは番号
    public int index;
    //オブジェクト自体
    public GameObject obj;
    //魔法追跡用
    public GameObject magicicon;
    //スキル追跡用
    public GameObject skillicon;

    //以下取得物
    public EREWARDTYPE rEWARDTYPE;

    public List<EMAGICID> MAGICIDs;
    public LacrimaData lacrimaData;
    public int NUM;
    public ItemData itemData;
    public EAMULETID eAMULETID;
    public EVALUTYPE_STATUS STATUS;
    public EABILITID eABILITID;
    public GameObject FX;
    public ExMagic exMagic;
    public ECHARAID eCHARAID;
    //すでになっているか？
    public bool ReplaceFlg;
    public Vector3 GridPOS;
    public bool GetFlg;

}
public class RewardManager_In
{
    public UnityEvent EndEvent = new UnityEvent();
    public List<RewardData> rewardDatas;
    public eRewardType eRewardType;

    //途中で強引に閉じたので、もろもろ復活するために必要な情報の一括保存
    public bool ResumeFlg;
    public bool CutSceneFlg;
    public ECUTID TUTORIAL_CUTID;
    public bool ReplaceFlg;

    //ボックスツインだけど無限の記憶だとまた別の人の名前を隠したいときに使用する変数
    public bool MugenIncrease;
    public ECHARAID MugenCHRAID;
}

/// <summary>
/// Pairs the original input with the per-entry states, so a resumed run has both what was requested
/// and what was already set up.
/// </summary>
public class RewardSaveResume
{
    public RewardManager_In rewardManager_In;
    public List<RewardSave> rewardSaves;

}
