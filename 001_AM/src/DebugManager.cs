/*
 * Debug-only helper that, when the game's debug flag is set, hooks a button whose action depends
 * on the screen on top of the GameManager's screen list. On the dungeon screen it rebuilds the
 * main character's current magic list. It builds it from the inspector list if that has entries,
 * and otherwise from every master magic whose character id matches. On the battle screen it
 * restarts the battle. The debug flag is checked when the button is wired in Awake and again on
 * each press.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DebugManager : MonoBehaviour
{
    #region private param

    SaveData _saveData;

    #endregion private param

    #region SerializeField

    [SerializeField] private bool _DebugMode = default;
    [SerializeField] private GameObject _buttonDEBUG_ADDMAGIC = default;
    [SerializeField] private System.Collections.Generic.List<MAGIC.EMAGICID> _debuggMaglist = default;

    #endregion SerializeField

    #region Unity function
    private void Awake()
    {
        // The listener is attached only when the flag is on at Awake, and RemoveAllAndAddListener
        // replaces any listeners the button already had.
        if (SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.DBGPrm.DbgFlg)
        {
            _buttonDEBUG_ADDMAGIC.GetComponent<Button>().RemoveAllAndAddListener(Debugg_AddCARD);
        }
    }

    #endregion Unity function

    #region public function
    public void Debugg_AddCARD()
    {
        if (SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.DBGPrm.DbgFlg)
        {
            // The last entry of CURRENT_SCREENs is taken as the active screen, so the collection
            // must hold at least one entry when the button is pressed.
            switch (SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs[SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.Count() - 1])
            {
                case COMDATA.ESCREEN.DUGEON:
                    //セーブデータ取得
                    _saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();

                    //メインキャラ取得
                    CHAR.CharaData chara = _saveData.GetMainCharaData();

                    //魔法追加
                    //UID
                    int uid = 0;
                    //ID
                    int id = 0;
                    // Because the list is cleared first, the first added slot keeps uid 0 and each
                    // later slot gets the current highest UID plus one; an inspector list of three
                    // ids yields UIDs 0, 1 and 2 in that order.
                    chara.PlayerData.currentLacryma.MagicList.Clear();
                    if (_debuggMaglist.Count != 0)
                    {
                        _debuggMaglist.ForEach((m) =>
                        {
                            MAGIC.MagicSlotData setmag = new MAGIC.MagicSlotData();
                            if (chara.PlayerData.currentLacryma.MagicList != null && chara.PlayerData.currentLacryma.MagicList.Count() > 0)
                            {
                                // The max is taken over the whole list each time, so UIDs stay
                                // unique even if earlier entries were added out of order.
                                uid = chara.PlayerData.currentLacryma.MagicList.Max(mx => mx.UID) + 1;
                            }

                            setmag.UID = uid;//魔法UID
                            setmag.EMAGICID = m;//魔法ID
                            chara.PlayerData.currentLacryma.MagicList.Add(setmag);

                            id++;
                        });
                    }
                    else
                    {
                        // With an empty inspector list, slots are added through SaveData.SetMagic
                        // instead of a direct Add, while the next UID is still read from
                        // MagicList.
                        SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.ForEach((m) =>
                        {
                            if (m.eCHARAID == chara.PlayerData.eCHARAID)
                            {
                                MAGIC.MagicSlotData setmag = new MAGIC.MagicSlotData();
                                if (chara.PlayerData.currentLacryma.MagicList != null && chara.PlayerData.currentLacryma.MagicList.Count() > 0)
                                {
                                    uid = chara.PlayerData.currentLacryma.MagicList.Max(mx => mx.UID) + 1;
                                }

                                setmag.UID = uid;//魔法UID
                                setmag.EMAGICID = m.ID;//魔法ID
                                SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().SetMagic(chara.PlayerData.currentLacryma, setmag);

                                id++;
                            }
                        });
                    }
                    break;

                case COMDATA.ESCREEN.BATTLE:
                    SingletonMonoBehaviour<BattleManager>.Ins.ReStart();
                    // Set after ReStart, so the action flag ends false whatever ReStart left in
                    // it.
                    SingletonMonoBehaviour<BattleManager>.Ins.StartActionFlg = false;

                    break;

                default:
                    break;
            }
        }
    }

    #endregion public function
}
