/*
 * Turns the Button on this object into an opener for the reward screen. Awake binds its click to
 * CallButton, which does nothing without a reward screen, and otherwise hides dungeon controls,
 * activates the RewardManager and passes it a callback.
 */
using COMDATA;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BDUIRewardManager : SingletonMonoBehaviour<BDUIRewardManager>
{
    public Button GetButton()
    {
        return gameObject.GetComponent<Button>();
    }

    public void Awake()
    {
        gameObject.GetComponent<Button>().RemoveAllAndAddListener(delegate { CallButton(); });
    }

    private void CallButton()
    {
        if (GameManager.Ins.GetRewardScreen() == null)
            return;
        GameManager.Ins.OpenScreenTemp(ESCREEN.REWARD);
        // Read before RewardOpen so the object selected at click time is what gets passed on.
        var lastClick = EventSystem.current.currentSelectedGameObject;
        var manager = GameManager.Ins.GetRewardScreen().GetComponent<RewardManager>();
        
        UtilityManager.Ins.DungeonScreenControl(false, EUIOBJ.NONE);
        manager.gameObject.SetActive(true);

        // RewardManager decides when to invoke this; it calls DungeonShourtCutControl with 0.
        var cb = new UnityEvent();
        cb.AddListener(delegate
        {
            UtilityManager.Ins.DungeonShourtCutControl(0);
        });
        manager.RewardOpen(cb, lastClick);
    }
}
