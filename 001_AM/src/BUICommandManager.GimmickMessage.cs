using UnityEngine;

public partial class BUICommandManager : SingletonMonoBehaviour<BUICommandManager>
{
    /// <summary>
    /// ギミック起動メッセージ: pops the gimmick name of every living enemy that carries a
    /// gimmick, in the same form as the gimmick buff pop ("&lt;sprite=0&gt;" and the name).
    /// </summary>
    public void CreatGimickMessage()
    {
        foreach (GameObject enemy in SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs)
        {
            var charaData = enemy.GetComponent<AM.BattleActionManager>().charaData;
            if (charaData.DeathFlg || charaData.battleGimmick == null)
            {
                continue;
            }
            string str = "<sprite=0>" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, charaData.battleGimmick.eGIMICKID.ToString());
            SingletonMonoBehaviour<GIMMICK.BattleGimmickManager>.Ins.GimmickTextPop(str);
        }
    }
}
