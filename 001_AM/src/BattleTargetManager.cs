/*
 * Records a battle actor as the current target when it is selected, then fires an optional
 * tutorial callback. SetTarget writes the actor's SEQ and side into BattleManager.TempBattleData.
 * For an enemy, it also clears every enemy select marker, and it places the pointer on a matching
 * enemy status panel when one exists.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using COMDATA;
using AM;
using DUN;

public class BattleTargetManager : MonoBehaviour
{
    [SerializeField] AudioSource _audioSource;
    [SerializeField] AudioClip _taragetSE;
    private Action _tutorialSelectAction;

    // スロットからターゲットに向けて.
    public void SetTarget(bool range = false)
    {
        Debug.Log("Call SetTarget");

        // Players update CTPartySEQ and enemies update CTEnemySEQ; CurrentTargetSEQ and
        // CurrentTarget follow either one.
        if (gameObject.GetComponent<BattleActionManager>().charaData.eCHARATYPE == ECHARATYPE.PLAYER)
        {
            BattleManager.Ins.TempBattleData.CurrentTargetSEQ = gameObject.GetComponent<BattleActionManager>().charaData.SEQ;
            BattleManager.Ins.TempBattleData.CurrentTarget = ECHARATYPE.PLAYER;
            BattleManager.Ins.TempBattleData.CTPartySEQ = gameObject.GetComponent<BattleActionManager>().charaData.SEQ;
        }
        else
        {
            BattleManager.Ins.TempBattleData.CurrentTargetSEQ = gameObject.GetComponent<BattleActionManager>().charaData.SEQ;
            BattleManager.Ins.TempBattleData.CurrentTarget = ECHARATYPE.ENEMY;
            BattleManager.Ins.TempBattleData.CTEnemySEQ = gameObject.GetComponent<BattleActionManager>().charaData.SEQ;
            BattleManager.Ins.BUiEnmeyStatusPrefabs.ForEach(b => b.GetComponent<BUIEnemyStatusManager>().uiSelect.SetActive(false));
        }

        // The ?. leaves wordPanel null when no EnemyDataGroup has this SEQ, so no pointer is
        // placed.
        var wordPanel = BattleManager.Ins.GetEnemyDatas().Find(ed=>ed.charaData.SEQ==gameObject.GetComponent<BattleActionManager>().charaData.SEQ)?.B_STATUS;
        if(wordPanel!=null)
        {
            UtilityManager.Ins.SetPointerMain(wordPanel, 40, 25, scale: 1.2f);
            Debug.Log("ParticleSystem Play");
        }
        
        _tutorialSelectAction?.Invoke();
    }

    public void SetTutorialAction(Action action)
    {
        // A later call replaces the callback, and null turns it off.
        _tutorialSelectAction = action;
    }
}
