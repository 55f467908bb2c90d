using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LANTAN
{
    /// <summary>
    /// The lantern panel: the lanterns left in the dungeon, the button of the quest's lantern
    /// ability (usable once per battle while enabled) with its description panel, and the lantern
    /// light of boss battles.
    /// </summary>
    public class BDUILantanManager : SingletonMonoBehaviour<BDUILantanManager>
    {
        [SerializeField] private TextMeshProUGUI _textLantanNum;
        [SerializeField] private Button _buttonAbility;
        /// <summary>
        /// Shows the ability's description; a stop of the detail navigation.
        /// </summary>
        [SerializeField] private GameObject _abilityDiscriptionPanel;
        [SerializeField] private TextMeshProUGUI _textAbilityDiscription;
        /// <summary>
        /// The light over boss battles.
        /// </summary>
        [SerializeField] private GameObject _bossLantanFx;

        private int _currentLantan;

        /// <summary>
        /// Shows the dungeon's lanterns and the quest's ability; the ability starts disabled.
        /// </summary>
        public void Init()
        {
            var saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            _currentLantan = saveData.currentDungeon.CurrentLantan;
            _textLantanNum.text = _currentLantan.ToString();
            _textAbilityDiscription.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, saveData.ELANTANABILITYID.ToString());
            _abilityDiscriptionPanel.SetActive(saveData.ELANTANABILITYID != ELANTANABILITYID.NONE);
            _bossLantanFx.SetActive(false);
            _buttonAbility.RemoveAllAndAddListener(UseAbility);
            LantanAbilityEnable(false);
        }

        /// <summary>
        /// Follows the lantern count of the save data.
        /// </summary>
        void Update()
        {
            var saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            if (saveData == null || saveData.currentDungeon == null)
            {
                return;
            }
            if (_currentLantan != saveData.currentDungeon.CurrentLantan)
            {
                _currentLantan = saveData.currentDungeon.CurrentLantan;
                _textLantanNum.text = _currentLantan.ToString();
            }
        }

        public void LantanAbilityEnable(bool flg)
        {
            _buttonAbility.interactable = flg;
        }

        public GameObject AbilityDiscriptionPanel()
        {
            return _abilityDiscriptionPanel;
        }

        public void StartBossLantan()
        {
            _bossLantanFx.SetActive(true);
        }

        public void EndBossLantan()
        {
            _bossLantanFx.SetActive(false);
        }

        /// <summary>
        /// Once per battle: the quest's lantern ability acts in the battle.
        /// </summary>
        private void UseAbility()
        {
            var saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            var ability = SingletonMonoBehaviour<GameManager>.Ins.lantanAbilityMaster.LantanAbilities.Find(la => la.ID == saveData.ELANTANABILITYID);
            if (ability == null || saveData.currentDungeon.BattleLantanUseFlg)
            {
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.ERROR, false, 0, 1f);
                return;
            }
            LantanAbilityEnable(false);
            SingletonMonoBehaviour<BattleManager>.Ins.StartCoroutine(SingletonMonoBehaviour<BattleManager>.Ins.UseLantanAbility(ability));
        }
    }
}
