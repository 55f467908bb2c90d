/*
 * Builds cut-scene content from Behavior records: dungeon door props, question-and-answer choice
 * buttons, static sprite props, player characters, and the hold-to-skip control. SelectDungeon and
 * SelectDungeonQaButton look up the current floor's DungeonSelectData in the GameManager master
 * list, then hand off to CreateObject or QAButton. CreateObject and InstantiatePlayer clone a
 * prefab under _maskWindow, attach a shadow, and append an ObjList entry to OBJLISTs. Prefab
 * shadows are also tracked in C_SHADOWs. QAButton fills _qaButtnList with buttons wired to
 * onTouchQAButton and raises BehaviorWait while the buttons are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using AUDIO;
using CAM;
using Common;
using COMDATA;
using CUT;
using CUTOBJ;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using CALBETEC;
using CALBETEC.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public partial class CutSceneManager : MonoBehaviour
{
	/// <summary>
	/// The cut-in data's floor type keys into the dungeon-select master, and that record's DOOR_OBJ
	/// overwrites b's object ID before CreateObject spawns it. The floor type must exist in DSDs,
	/// since Find returns null when nothing matches.
	/// </summary>
	private void SelectDungeon(Behavior b)
	{
		DungeonSelectIF insDungeonSelectIf = this._cutSceneManager_In.cutInData.DungeonSelectIF;
		DS.DungeonSelectData byDungeonSelect = SingletonMonoBehaviour<GameManager>.Ins.dungeonSelectMaster.DSDs.Find((DS.DungeonSelectData co) => co.ID == insDungeonSelectIf.e_DUNGEON_FLOOR);
		b.INSTANTIATE_ID.OBJID = byDungeonSelect.DOOR_OBJ;
		Debug.Log(string.Format("==> Call SelectDungeon() FLOOR {0} ", insDungeonSelectIf.e_DUNGEON_FLOOR));
		this.CreateObject(b);
	}

	/// <summary>
	/// Rewrites the text of each configured button before the buttons are built. A button whose
	/// sub-cuts include DUNGEON_SELECT_EX gets the current floor's door text and description; every
	/// other button gets the NORMAL floor's. The button data is edited in place, so the rewritten
	/// text stays on b after this call.
	/// </summary>
	private void SelectDungeonQaButton(Behavior b)
	{
		DungeonSelectIF insDungeonSelectIf = this._cutSceneManager_In.cutInData.DungeonSelectIF;
		DS.DungeonSelectData EX = SingletonMonoBehaviour<GameManager>.Ins.dungeonSelectMaster.DSDs.Find((DS.DungeonSelectData co) => co.ID == insDungeonSelectIf.e_DUNGEON_FLOOR);
		DS.DungeonSelectData NORMAL = SingletonMonoBehaviour<GameManager>.Ins.dungeonSelectMaster.DSDs.Find((DS.DungeonSelectData co) => co.ID == DS.E_DUNGEON_FLOOR_TYPE.NORMAL);
		foreach (CutButtonData cutButtonData in b.CUTQABUTTONDATAS)
		{
			if (cutButtonData.SUBCUTPROBs.Count((SubCutProb bs) => bs.SUBCUTID == ECUTID.DUNGEON_SELECT_EX) > 0)
			{
				cutButtonData.TEXT_BUTTON_COMMENT = EX.DOOR_TEXT;
				cutButtonData.TEXT_MESSAGE = EX.DOOR_DESC;
			}
			else
			{
				cutButtonData.TEXT_BUTTON_COMMENT = NORMAL.DOOR_TEXT;
				cutButtonData.TEXT_MESSAGE = NORMAL.DOOR_DESC;
			}
		}
		this.QAButton(b);
	}

	/// <summary>
	/// Builds the choice buttons in one of three ways. With RANDOM_QA 0 and a SYSTEM_WHO_SHADOW
	/// title, it makes one button per added character. With RANDOM_QA 0 and any other title, it
	/// makes one button per CUTQABUTTONDATAS entry, in list order. With a nonzero RANDOM_QA, it
	/// makes a weighted random draw without replacement. By the end, _qaButtnList must hold at
	/// least one button, because its first element is selected.
	/// </summary>
	private void QAButton(Behavior b)
	{
		// While skipping, this also mutes event sound effects, hides the name board and stops SE.
		// The shortcut UI is cleared in both branches.
		if (this._skipFLG)
		{
			this._eventActionSE_MuteFLG = true;
			SingletonMonoBehaviour<UtilityManager>.Ins.AwayNameBoard();
			SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
			SingletonMonoBehaviour<AudioManager>.Ins.StopSE();
		}
		else
		{
			SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
		}
		if (b.QAFADE)
		{
			this._qaFadePanel.SetActive(true);
		}
		this.SwitchNextCutButton(false);
		this.BehaviorWait = true;
		this.QaButtonClean();
		// The title comes from the INPUT string table; NONE yields an empty title.
		if (b.TEXT_QATITLE != ESYSTEM_TEXT_LOCALIZATION_KEY.NONE)
		{
			this._textQATitle.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, b.TEXT_QATITLE);
		}
		else
		{
			this._textQATitle.GetComponent<TextMeshProUGUI>().text = "";
		}
		if (b.RANDOM_QA == 0)
		{
			// For the who-is-the-shadow question, the title is blanked again and the buttons come
			// from addCharas rather than from b's button data.
			if (b.TEXT_QATITLE == ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_WHO_SHADOW)
			{
				this._textQATitle.GetComponent<TextMeshProUGUI>().text = "";
				// i runs alongside the foreach and is stored in COST_VALUE as the button's
				// position in addCharas; for example, the third character gets 2.
				int i = 0;
				foreach (CHAR.ECHARAID eCHARAID in this._cutSceneManager_In.addCharas)
				{
					GameObject btnobj = UnityEngine.Object.Instantiate<GameObject>(this._qaButtonPrefab);
					CutButtonData cutButtonData = new CutButtonData();
					cutButtonData.EBUTTONPOS = BUTTONPOS.CENTER;
					cutButtonData.BUTTON_POS_FLG = false;
					cutButtonData.TEXT_BUTTON_COMMENT = ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_WHO_SHADOW;
					cutButtonData.COST_VALUE = i;
					cutButtonData.SUBCUTPROBs = new List<SubCutProb>();
					// Every generated button leads to the same sub-cut with probability 1.
					SubCutProb item = new SubCutProb
					{
						PROB = 1f,
						SUBCUTID = ECUTID.PT_ADD_CUT_CHOICE_02
					};
					cutButtonData.SUBCUTPROBs.Add(item);
					// The label is looked up by the enum's text. addCharas[i] is the same element
					// as eCHARAID.
					string text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, this._cutSceneManager_In.addCharas[i].ToString());
					btnobj.GetComponent<CutButtonManager>().Initialize(cutButtonData, text);
					btnobj.transform.localPosition = cutButtonData.BUTTONPOS;
					// Every character button is parented to the top layout; EBUTTONPOS is not
					// consulted in this branch.
					btnobj.transform.SetParent(this._buttonLayoutTop.transform);
					btnobj.GetComponent<CutButtonManager>().SetSemiWideView();
					// The lambda captures the cutButtonData declared inside the loop body, so each
					// button keeps its own data.
					this.GetButton(btnobj).RemoveAllAndAddListener(delegate()
					{
						this.onTouchQAButton(cutButtonData);
					});
					// Hovering the pointer selects the button, so the highlighted button is the
					// one under the pointer.
					SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(btnobj, delegate(PointerEventData _)
					{
						this.GetButton(btnobj).Select();
					});
					this._qaButtnList.Add(btnobj);
					i++;
				}
			}
			else
			{
				foreach (CutButtonData data in b.CUTQABUTTONDATAS)
				{
					GameObject btnobj = UnityEngine.Object.Instantiate<GameObject>(this._qaButtonPrefab);
					if (b.WIDEBUTTON)
					{
						btnobj.GetComponent<CutButtonManager>().SetWideView();
					}
					btnobj.GetComponent<CutButtonManager>().Initialize(data, "");
					// Both gaining selection and pointer hover call ShowDesc on the button.
					btnobj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(delegate()
					{
						btnobj.GetComponent<CutButtonManager>().ShowDesc();
					});
					SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(btnobj, delegate(PointerEventData _)
					{
						btnobj.GetComponent<CutButtonManager>().ShowDesc();
					});
					// With BUTTON_POS_FLG set, the button gets an explicit local position and
					// stays at the scene root. Otherwise it is parented to the layout group named
					// by EBUTTONPOS. A value outside the five cases leaves it at the root.
					if (data.BUTTON_POS_FLG)
					{
						btnobj.transform.localPosition = data.BUTTONPOS;
					}
					else
					{
						switch (data.EBUTTONPOS)
						{
						case BUTTONPOS.TOP:
							btnobj.transform.SetParent(this._buttonLayoutTop.transform);
							break;
						case BUTTONPOS.RIGHT:
							btnobj.transform.SetParent(this._buttonLayoutRight.transform);
							break;
						case BUTTONPOS.LEFT:
							btnobj.transform.SetParent(this._buttonLayoutLeft.transform);
							break;
						case BUTTONPOS.BOTTOM:
							btnobj.transform.SetParent(this._buttonLayoutBottom.transform);
							break;
						case BUTTONPOS.CENTER:
							btnobj.transform.SetParent(this._buttonLayoutCenter.transform);
							break;
						}
					}
					this.GetButton(btnobj).RemoveAllAndAddListener(delegate()
					{
						this.onTouchQAButton(data);
					});
					SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(btnobj, delegate(PointerEventData _)
					{
						this.GetButton(btnobj).Select();
					});
					this._qaButtnList.Add(btnobj);
				}
			}
		}
		else
		{
			// prob becomes 1 only when exactly one entry has PROB exactly 1f; that entry skips the
			// draw and is appended last, using one of the RANDOM_QA slots. With zero, or two or
			// more, such entries prob stays 0, and PROB 1f entries appear neither in the draw nor
			// in the final step.
			int prob = 0;
			if (b.CUTQABUTTONDATAS.Count((CutButtonData q) => q.PROB == 1f) == 1)
			{
				prob = 1;
			}
			// work holds fresh copies of the drawable entries, so removing drawn items never
			// touches b's list. The copies set PROB, text, EBUTTONPOS, sub-cuts and PROBT_EXT_FLG.
			// They do not set BUTTON_POS_FLG, BUTTONPOS or TEXT_MESSAGE, so those come from
			// CutButtonData's defaults.
			List<CutButtonData> work = new List<CutButtonData>();
			b.CUTQABUTTONDATAS.ForEach(delegate(CutButtonData c)
			{
				if (c.PROB != 1f)
				{
					CutButtonData cutButtonData2 = new CutButtonData();
					cutButtonData2.PROB = c.PROB;
					cutButtonData2.TEXT_BUTTON_COMMENT = c.TEXT_BUTTON_COMMENT;
					cutButtonData2.EBUTTONPOS = c.EBUTTONPOS;
					cutButtonData2.SUBCUTPROBs = new List<SubCutProb>();
					cutButtonData2.PROBT_EXT_FLG = c.PROBT_EXT_FLG;
					c.SUBCUTPROBs.ForEach(delegate(SubCutProb sb)
					{
						cutButtonData2.SUBCUTPROBs.Add(new SubCutProb
						{
							SUBCUTID = sb.SUBCUTID,
							PROB = sb.PROB
						});
					});
					work.Add(cutButtonData2);
				}
			});
			// Draws RANDOM_QA minus prob buttons, stopping early if the pool empties. For example,
			// RANDOM_QA 3 with one fixed entry and four drawable ones draws two, then adds the
			// fixed one, for three buttons in all.
			for (int i = 0; i < b.RANDOM_QA - prob; i++)
			{
				if (work.Count == 0)
				{
					break;
				}
				// The weights are rebuilt on each pass from the remaining pool, so the index
				// returned by Choose lines up with work.
				List<float> prob2 = new List<float>();
				work.ForEach(delegate(CutButtonData sp)
				{
					prob2.Add(sp.PROB);
				});
				int drawnIndex = SingletonMonoBehaviour<UtilityManager>.Ins.Choose(prob2);
				GameObject btnobj = UnityEngine.Object.Instantiate<GameObject>(this._qaButtonPrefab);
				if (b.WIDEBUTTON)
				{
					btnobj.GetComponent<CutButtonManager>().SetWideView();
				}
				// cutButtonData is a fresh local on each iteration, so each listener captures its
				// own drawn entry.
				CutButtonData cutButtonData = work[drawnIndex];
				btnobj.GetComponent<CutButtonManager>().Initialize(cutButtonData, "");
				if (cutButtonData.BUTTON_POS_FLG)
				{
					btnobj.transform.localPosition = cutButtonData.BUTTONPOS;
				}
				else
				{
					switch (cutButtonData.EBUTTONPOS)
					{
					case BUTTONPOS.TOP:
						btnobj.transform.SetParent(this._buttonLayoutTop.transform);
						break;
					case BUTTONPOS.RIGHT:
						btnobj.transform.SetParent(this._buttonLayoutRight.transform);
						break;
					case BUTTONPOS.LEFT:
						btnobj.transform.SetParent(this._buttonLayoutLeft.transform);
						break;
					case BUTTONPOS.BOTTOM:
						btnobj.transform.SetParent(this._buttonLayoutBottom.transform);
						break;
					case BUTTONPOS.CENTER:
						btnobj.transform.SetParent(this._buttonLayoutCenter.transform);
						break;
					}
				}
				this.GetButton(btnobj).RemoveAllAndAddListener(delegate()
				{
					this.onTouchQAButton(cutButtonData);
				});
				SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(btnobj, delegate(PointerEventData _)
				{
					this.GetButton(btnobj).Select();
				});
				this._qaButtnList.Add(btnobj);
				// Removing the drawn entry makes the draw without replacement, so no choice
				// appears twice.
				work.RemoveAt(drawnIndex);
			}
			if (prob == 1)
			{
				GameObject btnobj = UnityEngine.Object.Instantiate<GameObject>(this._qaButtonPrefab);
				if (b.WIDEBUTTON)
				{
					btnobj.GetComponent<CutButtonManager>().SetWideView();
				}
				// The guaranteed entry is taken from b's list itself, not a copy, so its own
				// BUTTON_POS_FLG and BUTTONPOS apply.
				CutButtonData cutButtonData = b.CUTQABUTTONDATAS.Find((CutButtonData q) => q.PROB == 1f);
				btnobj.GetComponent<CutButtonManager>().Initialize(cutButtonData, "");
				if (cutButtonData.BUTTON_POS_FLG)
				{
					btnobj.transform.localPosition = cutButtonData.BUTTONPOS;
				}
				else
				{
					switch (cutButtonData.EBUTTONPOS)
					{
					case BUTTONPOS.TOP:
						btnobj.transform.SetParent(this._buttonLayoutTop.transform);
						break;
					case BUTTONPOS.RIGHT:
						btnobj.transform.SetParent(this._buttonLayoutRight.transform);
						break;
					case BUTTONPOS.LEFT:
						btnobj.transform.SetParent(this._buttonLayoutLeft.transform);
						break;
					case BUTTONPOS.BOTTOM:
						btnobj.transform.SetParent(this._buttonLayoutBottom.transform);
						break;
					case BUTTONPOS.CENTER:
						btnobj.transform.SetParent(this._buttonLayoutCenter.transform);
						break;
					}
				}
				this.GetButton(btnobj).RemoveAllAndAddListener(delegate()
				{
					this.onTouchQAButton(cutButtonData);
				});
				SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(btnobj, delegate(PointerEventData _)
				{
					this.GetButton(btnobj).Select();
				});
				this._qaButtnList.Add(btnobj);
			}
		}
		foreach (GameObject qaButton in this._qaButtnList)
		{
			// With this set, each button keeps its Animator state if it is deactivated and
			// reactivated.
			qaButton.GetComponent<Animator>().keepAnimatorStateOnDisable = true;
		}
		// The buttons are linked for navigation in list order with wrap-around, horizontally or
		// vertically according to HORIZONTAL_NAVI_FLG.
		if (b.HORIZONTAL_NAVI_FLG)
		{
			this._qaButtnList.Select((GameObject ex) => this.GetButton(ex)).SetHorizontalNavigation(SelectableUtility.SelectionWrapMode.Repeat, 1);
		}
		else
		{
			this._qaButtnList.Select((GameObject ex) => this.GetButton(ex)).SetVerticalNavigation(SelectableUtility.SelectionWrapMode.Repeat, 1);
		}
		SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
		SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(ESE.SELECT);
		// The list must be non-empty here; indexing an empty List throws.
		this.GetButton(this._qaButtnList[0]).Select();
	}

	/// <summary>
	/// Spawns a static prop. The object ID is looked up in the cut-object master, the prefab is
	/// cloned under _maskWindow, and the clone is recorded in OBJLISTs with the behavior's sequence
	/// number. The ID must exist in CFOBJ. A master entry whose OBJ is null only logs and returns.
	/// The prefab must carry CutSceneActionManager and SpriteRenderer, plus an Animator when
	/// TRIGGER is set.
	/// </summary>
	private void CreateObject(Behavior b)
	{
		ObjList objList = null;
		GameObject customShadow = null;
		CutObj cutObj = this._cutObjMaster.CFOBJ.Find((CutObj co) => co.ID == b.INSTANTIATE_ID.OBJID);
		if (cutObj.OBJ == null)
		{
			Debug.Log("オブジェクトが配置されていません");
			return;
		}
		objList = new ObjList();
		objList.BSEQ = b.BSEQ;
		objList.OBJTYPE = EOBJTYPE.SPRITE;
		objList.OBJIDTYPE = b.INSTANTIATE_ID.OBJIDTYPE;
		objList.ID = (int)b.INSTANTIATE_ID.OBJID;
		objList.eBHAVIORTYPE = b.TYPE;
		objList.OBJ = UnityEngine.Object.Instantiate<GameObject>(cutObj.OBJ);
		objList.OBJ.name = "CUT_OBJECT_" + b.INSTANTIATE_ID.OBJID.ToString();
		// CutSceneActionManager is disabled on props, whereas InstantiatePlayer initializes it.
		objList.OBJ.GetComponent<CutSceneActionManager>().enabled = false;
		// The sorting order adds ORDER_OFFSET to SORTINGORDER; for example, 10 plus 2 draws the
		// prop at 12 and its shadow at 11.
		objList.OBJ.GetComponent<SpriteRenderer>().sortingOrder = b.SORTINGORDER + b.ORDER_OFFSET;
		objList.OBJ.GetComponent<Transform>().SetParent(this._maskWindow.transform, false);
		// A nonzero duration tweens the colour from the start colour to the end colour with
		// DOTween; zero keeps the prefab's colour.
		if (b.INSTANTIATE_FADE_DURATION != 0f)
		{
			objList.OBJ.GetComponent<SpriteRenderer>().color = b.INSTANTIATE_FADE_START_COLOR;
			objList.OBJ.GetComponent<SpriteRenderer>().DOColor(b.INSTANTIATE_FADE_END_COLOR, b.INSTANTIATE_FADE_DURATION);
		}
		// DIRECTPOSFLG uses DIRECTPOS as given; otherwise POS is converted through
		// PositionManager.GetPOS.
		if (b.DIRECTPOSFLG)
		{
			objList.OBJ.transform.localPosition = b.DIRECTPOS;
		}
		else
		{
			objList.OBJ.transform.localPosition = PositionManager.GetPOS(b.POS);
		}
		// A custom shadow sprite becomes a plain child sprite, scaled by SHADOW_SIZE, one sorting
		// step below the object, and it is not added to C_SHADOWs. Without one, the shadow prefab
		// is cloned as a child, tracked in C_SHADOWs, and linked both ways through BChara and
		// ShadowObject.
		if (b.SHADOW_SPRITE != null)
		{
			customShadow = new GameObject();
			customShadow.AddComponent<SpriteRenderer>();
			customShadow.GetComponent<SpriteRenderer>().sprite = b.SHADOW_SPRITE;
			customShadow.GetComponent<SpriteRenderer>().color = b.SHADOW_COLOR;
			customShadow.GetComponent<Transform>().localScale = b.SHADOW_SIZE;
			customShadow.transform.SetParent(objList.OBJ.transform, false);
			customShadow.GetComponent<SpriteRenderer>().sortingOrder = objList.OBJ.GetComponent<SpriteRenderer>().sortingOrder - 1;
			customShadow.transform.localPosition = b.SHADOW_POS;
			objList.SHADOW = customShadow;
		}
		else
		{
			GameObject prefabShadow = UnityEngine.Object.Instantiate<GameObject>(this.ShadowPrefab);
			this.C_SHADOWs.Add(prefabShadow);
			prefabShadow.transform.SetParent(objList.OBJ.transform, false);
			prefabShadow.transform.localPosition = b.SHADOW_POS;
			prefabShadow.GetComponent<CutSceneShadowManager>().BChara = objList.OBJ;
			prefabShadow.GetComponent<SpriteRenderer>().sortingOrder = objList.OBJ.GetComponent<SpriteRenderer>().sortingOrder - 1;
			prefabShadow.GetComponent<CutSceneShadowManager>().Init(false, true, b.SHADOW_SIZE.x, b.SHADOW_SIZE.y);
			prefabShadow.GetComponent<CutSceneShadowManager>().ShadowPosOffset = b.SHADOW_POS_OFFSET;
			objList.OBJ.GetComponent<CutSceneActionManager>().ShadowObject = prefabShadow;
			objList.SHADOW = prefabShadow;
		}
		if (b.INSTANTIATE_FLIP)
		{
			// The flip applies the stored _quaternion_X_reversal rotation after positioning.
			objList.OBJ.transform.localRotation = this._quaternion_X_reversal;
		}
		this.OBJLISTs.Add(objList);
		// An empty TRIGGER skips the Animator call; the FX and light switches run either way.
		if (b.TRIGGER != "")
		{
			objList.OBJ.GetComponent<Animator>().SetTrigger(b.TRIGGER);
		}
		objList.OBJ.GetComponent<CutSceneActionManager>().SwitchFX(b.OBJECT_INIT_FX_SWITCH);
		objList.OBJ.GetComponent<CutSceneActionManager>().SwitchLight(b.OBJECT_INIT_LIGHT_SWITCH);
	}

	/// <summary>
	/// Acts only when the cut allows skipping. It enables the next-cut button, replaces any earlier
	/// hold shortcut icon, and subscribes to the hold controller's elapsed time. Each elapsed value
	/// sets the icon's fill to elapsed divided by holdTime; for example, 0.5 s of a 2 s hold gives
	/// 0.25. Any nonzero fill starts a low vibration, and a fill of exactly 1 stops the vibration
	/// and fades the progress image out over 0.2 s.
	/// </summary>
	private void SetSkip()
	{
		if (CUTDATA.SKIP_OK)
		{
			this._buttonNextCut_C.SetEnable(true);
			if (CUTDATA.SKIP_OK)
			{
				UnityEngine.Object.Destroy(this._holdshortcht);
				this._holdshortcht = SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(this._buttonNextCut, ESHORTCUTLAYOUT.TOP_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SKIP.ToString()), false, false, CUTDATA.NAME, true, false, false, 1f, null, true, true, false);
				this._buttonNextCut.GetComponent<ButtonIndicatorHoldController>().elapsed.Subscribe(delegate(float x)
				{
					this._holdshortcht.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<Image>().fillAmount = x / this._buttonNextCut.GetComponent<ButtonIndicatorHoldController>().holdTime;
					if (this._holdshortcht.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<Image>().fillAmount != 0f)
					{
                        SingletonMonoBehaviour<VibrationManager>.Ins.StartVibration(AudioManager.EVIBERATION.SUPER_LOW.ToString());
                    }
					if (this._holdshortcht.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<Image>().fillAmount == 1f)
					{
						SingletonMonoBehaviour<VibrationManager>.Ins.StopVibration();
						this._holdshortcht.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<Image>().DOFade(0f, 0.2f).SetEase(Ease.OutCirc);
					}
				});
			}
		}
	}

	/// <summary>
	/// Only cuts CHAPTER_4_2, CHAPTER_4_3, CHAPTER_5 and ENDING restrict anything; every other cut
	/// returns true. In those cuts, while CLEAR_FLG_M00 is not cleared, the five listed IDs are
	/// refused outright. Otherwise four of them must be in the save's PlayableCharacters, and
	/// CH_Panther instead requires CH_Gajil to be playable.
	/// </summary>
	private bool CheckPlayable(CHAR.ECHARAID eCHARAID)
	{
		bool result = true;
		ECUTID id = this.CUTDATA.ID;
		switch (id)
		{
		case ECUTID.CHAPTER_4_2:
		case ECUTID.CHAPTER_4_3:
		case ECUTID.CHAPTER_5:
		case ECUTID.ENDING:
			if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(ECUTID.CLEAR_FLG_M00))
			{
				switch (eCHARAID)
				{
				case CHAR.ECHARAID.CH_Gildarts:
				case CHAR.ECHARAID.CH_Mystogan:
				case CHAR.ECHARAID.CH_Erza:
				case CHAR.ECHARAID.CH_Natsu:
				case CHAR.ECHARAID.CH_Panther:
					return false;
				}
			}
			// This is also reached when the flag is cleared or when the ID is not one of the five;
			// IDs not listed keep result true.
			switch (eCHARAID)
			{
			case CHAR.ECHARAID.CH_Gildarts:
			case CHAR.ECHARAID.CH_Mystogan:
			case CHAR.ECHARAID.CH_Erza:
			case CHAR.ECHARAID.CH_Natsu:
				if (this._saveData.PlayableCharacters.FindIndex((CHAR.CharaData c) => c.PlayerData.eCHARAID == eCHARAID) == -1)
				{
					result = false;
				}
				break;
			case CHAR.ECHARAID.CH_Panther:
				if (this._saveData.PlayableCharacters.FindIndex((CHAR.CharaData c) => c.PlayerData.eCHARAID == CHAR.ECHARAID.CH_Gajil) == -1)
				{
					result = false;
				}
				break;
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// Spawns a character sprite for a behavior. The character comes from the cut-in's choice when
	/// SWICH_CHARAID is set, from a party slot for CH_PTSEQ_1 or CH_PTSEQ_2, or from the ID itself.
	/// CheckPlayable runs on the behavior's own ID first, so a switched or party-slot character is
	/// not checked separately. The clone of BcharPrefab is initialized, given a shadow and
	/// position, added to OBJLISTs, and its DeathFlg is set from TRIGGER.
	/// </summary>
	private void InstantiatePlayer(Behavior b)
	{
		CutSceneManager.PlayerLookup lookup = new CutSceneManager.PlayerLookup();
		lookup.owner = this;
		int partySlot = 0;
		lookup.chara = null;
		ObjList objList = null;
		GameObject customShadow = null;
		lookup.ptmenber1 = null;
		if (!this.CheckPlayable(b.INSTANTIATE_ID.CHARAID))
		{
			return;
		}
		if (b.SWICH_CHARAID)
		{
			lookup.FindChara(this._cutSceneManager_In.cutInData.eCHARAID);
		}
		else
		{
			// partySlot maps CH_PTSEQ_1 to 1 and CH_PTSEQ_2 to 2; any other ID leaves 0 and is
			// looked up directly.
			CHAR.ECHARAID charaid = b.INSTANTIATE_ID.CHARAID;
			if (charaid != CHAR.ECHARAID.CH_PTSEQ_1)
			{
				if (charaid == CHAR.ECHARAID.CH_PTSEQ_2)
				{
					partySlot = 2;
				}
			}
			else
			{
				partySlot = 1;
			}
			if (partySlot == 0)
			{
				lookup.FindChara(b.INSTANTIATE_ID.CHARAID);
			}
			else
			{
				CHAR.CharaData characterData = this._saveData.GetCharaData(partySlot);
				// An empty party slot returns without spawning anything.
				if (characterData == null)
				{
					return;
				}
				lookup.FindChara(characterData.PlayerData.eCHARAID);
			}
		}
		// FindChara leaves chara null when it cannot resolve the ID, and in that case nothing is
		// spawned.
		if (lookup.chara == null)
		{
			return;
		}
		// A new CharaData is built from lookup.ptmenber1's ID instead of reusing saved data, so
		// the figure starts from InitPlayerStatus at EPOS.PT_ONLY.
		CHAR.CharaData charaData = new CHAR.CharaData();
		CHAR.PlayerData playerData = new CHAR.PlayerData();
		playerData.eCHARAID = lookup.ptmenber1.ID;
		charaData.InitPlayerStatus(playerData, EPOS.PT_ONLY, 0);
		objList = new ObjList();
		objList.OBJTYPE = EOBJTYPE.SPRITE;
		objList.BSEQ = b.BSEQ;
		objList.OBJIDTYPE = b.INSTANTIATE_ID.OBJIDTYPE;
		objList.ID = (int)charaData.PlayerData.eCHARAID;
		objList.OBJ = UnityEngine.Object.Instantiate<GameObject>(this.BcharPrefab);
		// The label is appended to the clone's default name with +=, and the tag is set to the
		// character ID text.
		objList.OBJ.name += "CUT_PLAYER_" + charaData.PlayerData.eCHARAID.ToString();
		// Init and AwakeCut run before the sorting order, colour and position are applied.
		objList.OBJ.GetComponent<CutSceneActionManager>().Init(this, charaData);
		objList.OBJ.GetComponent<CutSceneActionManager>().AwakeCut();
		objList.OBJ.GetComponent<Animator>().keepAnimatorStateOnDisable = true;
		objList.OBJ.tag = charaData.PlayerData.eCHARAID.ToString();
		objList.OBJ.GetComponent<Transform>().SetParent(this._maskWindow.transform, false);
		// Unlike CreateObject, no ORDER_OFFSET is added here.
		objList.OBJ.GetComponent<SpriteRenderer>().sortingOrder = b.SORTINGORDER;
		if (b.INSTANTIATE_FADE_DURATION != 0f)
		{
			objList.OBJ.GetComponent<SpriteRenderer>().color = b.INSTANTIATE_FADE_START_COLOR;
			objList.OBJ.GetComponent<SpriteRenderer>().DOColor(b.INSTANTIATE_FADE_END_COLOR, b.INSTANTIATE_FADE_DURATION);
		}
		objList.OBJ.GetComponent<CutSceneActionManager>().charaData.eCHARATYPE = ECHARATYPE.PLAYER;
		objList.OBJ.GetComponent<Image>().enabled = false;
		this.SetAnimation(objList.OBJ, charaData);
		// The position is written both to the transform and to charaData.Pos. The prefab-shadow
		// branch below copies charaData.Pos.y into cY, so this step must come first.
		if (b.DIRECTPOSFLG)
		{
			objList.OBJ.transform.localPosition = b.DIRECTPOS;
			objList.OBJ.GetComponent<CutSceneActionManager>().charaData.Pos = b.DIRECTPOS;
		}
		else
		{
			objList.OBJ.transform.localPosition = PositionManager.GetPOS(b.POS);
			objList.OBJ.GetComponent<CutSceneActionManager>().charaData.Pos = PositionManager.GetPOS(b.POS);
		}
		// TRIGGER is always sent here, even when empty, and kept as PrevTrigger.
		objList.OBJ.GetComponent<Animator>().SetTrigger(b.TRIGGER);
		objList.OBJ.GetComponent<CutSceneActionManager>().PrevTrigger = b.TRIGGER;
		if (b.SHADOW_SPRITE != null)
		{
			customShadow = new GameObject();
			customShadow.AddComponent<SpriteRenderer>();
			customShadow.GetComponent<SpriteRenderer>().sprite = b.SHADOW_SPRITE;
			customShadow.GetComponent<SpriteRenderer>().color = b.SHADOW_COLOR;
			customShadow.GetComponent<Transform>().localScale = b.SHADOW_SIZE;
			customShadow.transform.SetParent(objList.OBJ.transform, false);
			customShadow.GetComponent<SpriteRenderer>().sortingOrder = objList.OBJ.GetComponent<SpriteRenderer>().sortingOrder - 1;
			customShadow.transform.localPosition = b.SHADOW_POS;
			objList.SHADOW = customShadow;
		}
		else
		{
			// This prefab shadow is parented to _maskWindow rather than to the character. It is
			// sized with the fixed values 100 and 25 instead of SHADOW_SIZE, and sorted one below
			// SORTINGORDER.
			GameObject prefabShadow = UnityEngine.Object.Instantiate<GameObject>(this.ShadowPrefab);
			prefabShadow.transform.SetParent(this._maskWindow.transform, false);
			prefabShadow.GetComponent<CutSceneShadowManager>().BChara = objList.OBJ;
			objList.OBJ.GetComponent<CutSceneActionManager>().cY = objList.OBJ.GetComponent<CutSceneActionManager>().charaData.Pos.y;
			this.C_SHADOWs.Add(prefabShadow);
			prefabShadow.GetComponent<CutSceneShadowManager>().Init(false, false, 100f, 25f);
			objList.OBJ.GetComponent<CutSceneActionManager>().ActionFlg = true;
			objList.OBJ.GetComponent<CutSceneActionManager>().ShadowObject = prefabShadow;
			prefabShadow.GetComponent<CutSceneShadowManager>().ShadowPosOffset = b.SHADOW_POS_OFFSET;
			objList.SHADOW = prefabShadow;
			prefabShadow.GetComponent<SpriteRenderer>().sortingOrder = b.SORTINGORDER - 1;
		}
		objList.NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, lookup.chara.ID.ToString());
		this.OBJLISTs.Add(objList);
		if (b.INSTANTIATE_FLIP)
		{
			objList.OBJ.transform.localRotation = this._quaternion_X_reversal;
		}
		ECUTID id = this.CUTDATA.ID;
		// For cuts from M01_02 through M09_05 in enum order, a CH_Panther behavior is always
		// flipped, whatever INSTANTIATE_FLIP says.
		if (id >= ECUTID.M01_02 && id <= ECUTID.M09_05 && b.INSTANTIATE_ID.CHARAID == CHAR.ECHARAID.CH_Panther)
		{
			objList.OBJ.transform.localRotation = this._quaternion_X_reversal;
		}
		// A DEATH trigger sets DeathFlg; any other trigger clears it.
		if (b.TRIGGER == "DEATH")
		{
			objList.OBJ.GetComponent<CutSceneActionManager>().charaData.DeathFlg = true;
			return;
		}
		objList.OBJ.GetComponent<CutSceneActionManager>().charaData.DeathFlg = false;
	}
}
