/*
 * Builds and manages the row of amulet icons in the BDUI. AddAmulet creates an icon from the
 * prefab under the content object, fills its view data from the amulet master and attaches
 * description and pointer listeners. The icons are kept in _amuletIcons, which OpenNavigate,
 * SetTouchAmulet, SetNavigate and SetSortingOveride walk to switch the icons between select-driven
 * navigation and plain pointer use. TouchAmulet assembles name, description, effect and episode
 * text into a description board and plays a particle effect on the touched icon.
 */
using AMULET; 
using AMURETICON; 
using ABILITY; 
using CHAR; 
using COMDATA; 
using DBOARD; 
using QUEST; 
using SYS; 
using UnityEngine; 
using UnityEngine.UI; 
using System; 
using System.Collections.Generic; 
using TMPro; 
using UnityEngine.EventSystems; 
using UnityEngine.Events;

/// <summary>
/// アミュレット表示用クラス
/// </summary>
public class BDUIAmuletManager : SingletonMonoBehaviour<BDUIAmuletManager> {
	/// <summary>
	/// Parent of every spawned icon; DeleteAmulet walks its children directly, apart from the list.
	/// </summary>
	[SerializeField] private GameObject _amluletContent;
	[SerializeField] private GameObject _amuletIconPrefab;

	/// <summary>
	/// Icons in the order AddAmulet created them; OpenNavigate uses its argument as an index into
	/// this list.
	/// </summary>
	private List<GameObject> _amuletIcons = new List<GameObject>();
	private int _currentLantern = 0;
	private SaveData _saveData;

	/// <summary>
	/// サービス起動時処理
	/// </summary>
	private void Awake() {
	}

	//データの挿入、削除
	public void AddAmulet(AmuletData amuletData) {

		GameObject amulet;
		// The icon is created without a parent and attached afterwards.
		amulet = Instantiate(_amuletIconPrefab);
		_amuletIcons.Add(amulet);
		amulet.transform.SetParent(_amluletContent.transform);

		// SetParent keeps the world transform by default, which can change localScale under a
		// scaled canvas, so the scale is reset to 1 here.
		amulet.transform.localScale = new Vector3(1f, 1f, 1f);

		AmuletIconViewData viewData = new AmuletIconViewData();
		viewData.No = amuletData.Slot;
		// Find returns null when no master amulet has this ID.
		viewData.AmuletData = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find(amu => amu.ID == amuletData.eAMULETID);
		viewData.eVIEW_MODE = RestManager.EVIEW_MODE.VIEWMODE;

		//受け取った時に効果を受けれるアミュレットはグレーに
		AMULET.Amulet amuGet = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find(a => a.ID == amuletData.eAMULETID);

		// Only the first entry of AMULETVALUES decides; a null or empty list leaves Active as Init
		// receives it from the new view data.
		if (amuGet.AMULETVALUES != null && amuGet.AMULETVALUES.Count > 0) {
			EAMULETYTYPE type = amuGet.AMULETVALUES[0].eAMULETYTYPE;
			if (type == EAMULETYTYPE.RESURRECTION || type == EAMULETYTYPE.HPHEAL_PER) {
				viewData.Active = false;
			}
		}


		amulet.GetComponent<AmuletIconManager>().Init(viewData);

		amulet.GetComponent<AmuletIconManager>().EarnedView(true);
		// The long-press component is removed so this row reacts only to the listeners added
		// below; Destroy takes effect at the end of the frame.
		Destroy(amulet.GetComponent<LongPressButtonManager>());

		//追加 20230823
		SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDescription(amulet, (PointerEventData _) => TouchAmulet(amulet, false), (PointerEventData _) => SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard());
		//非アクティブ表示
		amulet.GetComponent<AmuletIconManager>().HideBase();
		//チュートリアル中はアミュレットを使えないため説明表示をしない
		if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsTutorial()) {
			//ポインターイベント追加
			SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(amulet, (PointerEventData _) => TouchAmulet(amulet, false));
			//ポインター離脱イベント追加
			SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointerExit(amulet, (PointerEventData _) => ExitAmulet());

		}
	}

	//選択された時の処理(セレクト基準)
	private void OpenNavigate(int ret) {
		// The last entry of CURRENT_SCREENs is the screen on top; an empty list throws here.
		ESCREEN childScreen = SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs[SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.Count - 1];

		if (childScreen == ESCREEN.DUGEON) {

			foreach (GameObject obj in _amuletIcons) {
				// Each icon's select listener is replaced with TouchAmulet using the default
				// pointer display; the foreach variable is captured per iteration, so each closure
				// refers to its own icon.
				obj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => TouchAmulet(obj));
			}
			SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.OpenBDUINavigate(ret);
			// ret must be a valid index into _amuletIcons, otherwise this throws after the
			// navigation has already opened.
			TouchAmulet(_amuletIcons[ret]);

		} else if (childScreen == ESCREEN.CUT) {

			foreach (GameObject obj in _amuletIcons) {
				obj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => TouchAmulet(obj));
			}
			SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen().GetComponent<CutSceneManager>().OpenBDUINavigate(ret);
			TouchAmulet(_amuletIcons[ret]);
		}
	}
	/// <summary>
	/// Turns on individual select handling so that selecting an icon, for example by keyboard or
	/// pad, opens its description with the pointer.
	/// </summary>
	public void SetTouchAmulet() {
		foreach (GameObject obj in _amuletIcons) {
			obj.GetComponent<CustomButton>().EnableIndividualOnSelect(true);
			obj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => TouchAmulet(obj));
		}
	}

	//アミュレットシーンで入手したアミュレットは削除
	public void DeleteAmulet() {
		// Icons whose amulet ID as an int is in 2000 to 2100 inclusive are dropped from the list;
		// for example 2050 is removed and 2101 stays.
		_amuletIcons.RemoveAll(obj => (int)obj.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData.ID >= 2000 &&
		(int)obj.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData.ID <= 2100);

		// The same range test is applied to the hierarchy; Destroy is deferred to the end of the
		// frame, so enumerating the children is not disturbed.
		foreach (Transform child in _amluletContent.transform) {

			if ((int)child.gameObject.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData.ID >= 2000 &&
(int)child.gameObject.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData.ID <= 2100) {
				Destroy(child.gameObject);
			}
		}
	}

	//ナビゲーター初期化処理
	public void SetNavigate() {
		int i = 0;
		foreach (GameObject obj in _amuletIcons) {
			// Undoes SetTouchAmulet: select listeners are cleared and individual select handling
			// is switched off.
			obj.GetComponent<CustomButton>().RemoveAllListenerOnSelect();
			obj.GetComponent<CustomButton>().EnableIndividualOnSelect(false);
			i++;
		}
	}
	//ポインタ離したときにポインタと説明解除
	public void ExitAmulet() {
		SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
		SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
	}

	//アミュレットアイコンタッチ時の処理(ポインタ、説明文)
	public void TouchAmulet(GameObject obj, bool showPointer = true) {
		// The select sound plays on every call, including hover calls from AddAmulet's listeners.
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT, true);

		//選択時のポインタを表示させるかどうか TutorialControlから
		if (showPointer) {
			// Both pointers are cleared before the new pointer is placed on the icon.
			SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointerMain();

			SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
			SingletonMonoBehaviour<UtilityManager>.Ins.SetPointer(obj, 20, 20, false, false, false, true);
		}

		//説明文を表示する処理
		AMULET.Amulet amuletData = obj.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData;
		// The display name is looked up in the string table by the enum name of the amulet ID.
		string name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, amuletData.ID.ToString());
		Debug.Log("Call TouchAmulet" + name);
		string desc = "";

		// Every branch in this block reads only AMULETVALUES[0]; an amulet with no values keeps an
		// empty description.
		if (amuletData.AMULETVALUES.Count > 0) {
			//20230819 解放対象のわすれな草はここ以降の処理を行わない
			if (amuletData.LOSTFLG && amuletData.AMULETVALUES[0].eAMULETYTYPE == EAMULETYTYPE.SKILL_ADD && amuletData.AMULETVALUES[0].ADD_SKILL != EABILITID.AB_NONE && amuletData.eCHARAID != ECHARAID.CH_None) {
				// A lost skill-adding amulet tied to a character is shown under the AM_LOST_16
				// name, with the added ability's enhanced magic name followed by "+" as its
				// description.
				name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, AMULET.EAMULETID.AM_LOST_16.ToString());
				if (amuletData.AMULETVALUES[0].eAMULETYTYPE == EAMULETYTYPE.SKILL_ADD) {
					Ability ability = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == amuletData.AMULETVALUES[0].ADD_SKILL);
					desc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, ability.ENHANCE_MAGICID.ToString()) + "+";
				}
			}
			//20250512:EXカードの解除済みのアミュレットは名称を「わすれな草」に変更
			if (amuletData.LOSTFLG && amuletData.AMULETVALUES[0].EXCard) {
				// A lost EX card amulet also takes the AM_LOST_16 name; its description fills the
				// EX card format with the name of the first entry of eX_MAGIC_LIST.
				name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, AMULET.EAMULETID.AM_LOST_16.ToString());
				StringConv conv = new StringConv();
				conv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXCARD.ToString());
				conv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, amuletData.AMULETVALUES[0].eX_MAGIC_LIST[0].ToString());
				desc = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(conv, false);
			}

			// A magic change amulet shows the name of the changed magic between dashes; it
			// overrides any description set above.
			if (amuletData.AMULETVALUES.Count > 0 && amuletData.AMULETVALUES[0].eAMULETYTYPE == EAMULETYTYPE.MAGIC_CHANGE) {
				desc = "-" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, amuletData.AMULETVALUES[0].MagicChange.ChangeMagic.ToString()) + "-";
			}
			if (amuletData.AMULETVALUES[0].eAMULETYTYPE == EAMULETYTYPE.MAGIC_CHANGE) {
				desc = "-" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, amuletData.AMULETVALUES[0].MagicChange.ChangeMagic.ToString()) + "-";
			}

			// Checked last, so an instant amulet's description always ends as the done text
			// (RESURRECTION, HPHEAL_PER) or the active text.
			if (amuletData.INSTANT_FLG) {
				//20230817 鎮魂草と燦然草の場合は完了表示
				EAMULETYTYPE type = amuletData.AMULETVALUES[0].eAMULETYTYPE;
				if (type == EAMULETYTYPE.RESURRECTION || type == EAMULETYTYPE.HPHEAL_PER) {
					desc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULET_DONE.ToString());
				} else {
					desc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULET_ACTIVE.ToString());
				}
			}
		}

		string effect_v = SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffect(
			amuletData);

		string episode = SingletonMonoBehaviour<UtilityManager>.Ins.MakeVolumeAndEpisode(
			amuletData.SOURCE_VOLUME,
			amuletData.SOURCE_OTHER_FLG,
			amuletData.SOURCE_EPISODE,
			amuletData.SOURCE_EPISODE_STRING
			);

		DescriptionBoardViewData viewData = new DescriptionBoardViewData();
		viewData.Type = EBOARD.AMULET_MULTI;
		viewData.Name = name;

		viewData.Desc = desc;

		string effect_sub = string.Empty;
		//システムテキスト付加
		effect_sub = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegex(effect_v);
		effect_sub = effect_sub.Replace("*", Environment.NewLine);
		effect_v = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegexMain(effect_v);

		viewData.Effect = effect_v;
		// The sub text is further processed with the amulet ID before it is shown.
		viewData.Effect_sub = SingletonMonoBehaviour<UtilityManager>.Ins.MakeDescriptionSubAmulet(effect_sub, amuletData.ID);
		viewData.EffectColor = SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffectColor(amuletData);
		viewData.Episode = episode;
		viewData.Amulet = amuletData;
		viewData.lost = amuletData.LOSTFLG;
		// The board is shown on the BDUI screen, anchored by the BOARD_BOTTOMLEFT setting.
		SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(
			viewData,
			SingletonMonoBehaviour<GameManager>.Ins.GetScreenBDUI(),
			SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.Utility.BOARD_BOTTOMLEFT
		);
		//タッチされた時のパーティクル

		GameObject fx = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.AmuletDescFX);
		if (obj != null) {

			// The effect becomes a child of the touched icon at its local origin, so it follows
			// the icon.
			fx.transform.SetParent(obj.transform);

			fx.transform.localPosition = new Vector3(0, 0);
			fx.GetComponent<ParticleSystem>().Play();
		}

	}

	public void SetSortingOveride(bool flg) {
		// One flag drives both the sorting override and the navigation mode of every icon.
		_amuletIcons.ForEach(a => { a.GetComponent<AmuletIconManager>().SetSortingOveride(flg); a.GetComponent<AmuletIconManager>().SetNaviMode(flg); });
	}

	public List<GameObject> GetAmuletObjects() {
		// Returns the live list rather than a copy, so changes made by callers affect this
		// manager.
		return _amuletIcons;
	}
}
