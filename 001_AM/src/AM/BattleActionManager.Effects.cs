/*
 * Plays the visual and audio effects of a battle action: dash and fade events, post-processing
 * volumes, hit stop, pop-up text for critical, dodge and copy results, and the guard buff.
 * Animation events call the public Event_* handlers, which spawn particle prefabs, place them
 * through SetEffectPosition and start PlayActionSE after choosing _actClip. They share per-action
 * state on this component: _currentMagic, the effect target (_fxSeq with _eFXTARGETCHARATYPE), the
 * clip fields and the running index fxI into the parallel effect_subs_* lists. Event_Guard_Effect
 * records the guard on charaData.GuardMagic, and Event_GuardMagicFx later reads that record
 * through _guardMagicGameObject.
 */
using System;
using System.Linq;
using ACH;
using AUDIO;
using CHAR;
using COMDATA;
using DamageNumbersPro;
using DG.Tweening;
using ENEMY;
using MAGIC;
using SYS;
using UnityEngine;

namespace AM
{
	public partial class BattleActionManager : MonoBehaviour
	{
		/// <summary>
		/// Returns true only when a non-enemy attacker uses a magic whose MAIN_MAGICKIND is 0 on a
		/// living non-player target, and BattleManager.ActionAssistAttack gives a sequence other
		/// than -1. That sequence is kept in _assistSeq, so callers must check the result before
		/// reading _assistSeq.
		/// </summary>
		private bool AssistAction()
		{
			if (charaData.eCHARATYPE == ECHARATYPE.ENEMY)
			{
				return false;
			}
			if (_eFXTARGETCHARATYPE == ECHARATYPE.PLAYER)
			{
				return false;
			}
			// The target's alive state is read from BCHARENEMYs at _fxSeq, so _fxSeq must already
			// point at this action's enemy target.
			if (SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<BattleActionManager>().charaData.DeathFlg)
			{
				return false;
			}
			if (_currentMagic.MAIN_MAGICKIND != 0)
			{
				return false;
			}
			_assistSeq = SingletonMonoBehaviour<BattleManager>.Ins.ActionAssistAttack(_fxSeq, charaData.SEQ, _actionControllCount);
			if (_assistSeq == -1)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Runs the attacker-side effects of a normal hit. Only players get the dash FX and the
		/// magic's fade. Any character can get the magic's main-camera volume. A successful combo
		/// step adds a unison or combo fade, a chain count, an archive record and a UI-camera
		/// volume.
		/// </summary>
		private void Battle_Effect()
		{
			bool dashFlipFlg = false;
			if (charaData.eCHARATYPE == ECHARATYPE.PLAYER)
			{
				// The dash FX here uses 20 for the argument that Assist_Effect passes as 0.
				Event_DashFX(dashFlipFlg, EDASHTYPE.S, charaData.eCHARATYPE, 20f, 40f);
				switch (_currentMagic.EFADEEFFECT)
				{
				case EFADEEFFECT.NOMAL:
					Event_NomalFade();
					break;
				case EFADEEFFECT.SPECIAL:
					Event_SpecialFade();
					break;
				}
			}
			if (_currentMagic.VOLUMEPARM.VOLUMEFLG)
			{
				_gameManager.SetProcessing(_currentMagic.VOLUMEPARM.VOLUMEPARMS, GameManager.ECAMERATYPE.EMAINCAMERA, true);
			}
			// _actionControllCount counts from 1, so the entry for the current action is at
			// _actionControllCount - 1.
			if (ActionCoSEQ.ASEQ[_actionControllCount - 1].ComboSuccessFlag)
			{
				SaveData saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
				// This is checked before IncrementCount below, so the fade choice reflects the
				// chain counter as it was before this hit.
				if (SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.magicChainCounter.HasOtherCounts(charaData.PlayerData.eCHARAID))
				{
					Event_UnisonFade();
				}
				else
				{
					Event_ComboFade();
				}
				SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.magicChainCounter.IncrementCount(charaData.PlayerData.eCHARAID);
				// Each successful combo step adds 1 to the MAGIC_CHAIN_RECODE archive condition in
				// the save data.
				UpdateArchiveRecordData_in updateArchiveRecordData_in = new UpdateArchiveRecordData_in();
				updateArchiveRecordData_in.eCONDITION = ECONDITION.MAGIC_CHAIN_RECODE;
				updateArchiveRecordData_in.Value = 1;
				saveData.archiverecord.UpdateArchiveRecordData(updateArchiveRecordData_in);
			}
			if (ActionCoSEQ.ASEQ != null && ActionCoSEQ.ASEQ.Count != 0 && ActionCoSEQ.ASEQ[_actionControllCount - 1].ComboSuccessFlag)
			{
				// This runs after the IncrementCount above, so HasOtherCounts sees the updated
				// counter when it picks the unison or normal combo volume.
				if (SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.magicChainCounter.HasOtherCounts(charaData.PlayerData.eCHARAID))
				{
					SingletonMonoBehaviour<GameManager>.Ins.SetProcessing(_systemVariableMaster.ScreenBattle.ComboEffect.UNISON_COMBO_HIT_VolumeParms, GameManager.ECAMERATYPE.EUICAMERA);
				}
				else
				{
					SingletonMonoBehaviour<GameManager>.Ins.SetProcessing(_systemVariableMaster.ScreenBattle.ComboEffect.COMBO_HIT_VolumeParms, GameManager.ECAMERATYPE.EUICAMERA);
				}
			}
		}

		/// <summary>
		/// A HITSTOPWAIT of 0 means "use the default", which is 0.05 seconds. Any other value is
		/// passed to CoHitStop as it is.
		/// </summary>
		private void Battle_Effect_HITSTOP()
		{
			if (_currentMagic.HITSTOPFLG)
			{
				if (_currentMagic.HITSTOPWAIT == 0f)
				{
					StartCoroutine(CoHitStop(0.05f));
				}
				else
				{
					StartCoroutine(CoHitStop(_currentMagic.HITSTOPWAIT));
				}
			}
		}

		/// <summary>
		/// Does nothing unless _criticalFlg is set. Otherwise it plays the critical fade, FX and a
		/// stack of sounds at the target. It clears the flag at the end, so each time the flag is
		/// set the effect plays once.
		/// </summary>
		private void Battle_Effect_Critical(GameObject target)
		{
			if (!_criticalFlg)
			{
				return;
			}
			SingletonMonoBehaviour<GameManager>.Ins.SetSpecialFadeVolume(0.4f, 0.9f);
			float adjustY = 0f;
			float adjustX = 0f;
			if (target.GetComponent<BattleActionManager>().charaData.eCHARATYPE == ECHARATYPE.ENEMY)
			{
				adjustY = target.GetComponent<BattleActionManager>().charaData.enemyData.FXadjustY;
				adjustX = target.GetComponent<BattleActionManager>().charaData.enemyData.FXadjustX;
			}
			// Half of the enemy's FX adjustment is used as the offset, so FXadjustX 40 and
			// FXadjustY 30 give (20, 15). Player targets get (0, 0).
			SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.CriticalFx, target.transform, new Vector3(adjustX / 2f, adjustY / 2f));
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(_battleActionManagerVariable.CriticalSE);
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_adv_zoomin);
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_block_break);
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_ice_burst_s);
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_dash);
			_criticalFlg = false;
		}

		/// <summary>
		/// Shows the localized dodge text over the target and plays the dodge FX there. Player
		/// targets use DodgeFx and all other targets use DodgeFx_R, both with the same position
		/// offset.
		/// </summary>
		private void Battle_Effect_Dodge(GameObject targetObj, CharaData targetCharaData)
		{
			string popString = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DODGE);
			StartCoroutine(PopOther(targetCharaData.eCHARATYPE, targetCharaData.SEQ, popString));
			if (targetCharaData.eCHARATYPE == ECHARATYPE.PLAYER)
			{
				SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.DodgeFx, targetObj.transform, _battleActionManagerVariable.DodgeFxPosOffset);
			}
			else
			{
				SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.DodgeFx_R, targetObj.transform, _battleActionManagerVariable.DodgeFxPosOffset);
			}
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(_battleActionManagerVariable.DodgeSE);
		}

		private void Battle_Effect_Mikiri(GameObject targetObj, CharaData targetCharaData)
		{
			// The string key is the SYSTEM_BUFFDEBUFF_TYPE_NAME_ enum name followed by the string
			// form of the COPY value type.
			string popString = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.COPY);
			StartCoroutine(PopOther(targetCharaData.eCHARATYPE, targetCharaData.SEQ, popString));
			if (targetCharaData.eCHARATYPE == ECHARATYPE.PLAYER)
			{
				SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.CopyFx, targetObj.transform, _battleActionManagerVariable.DodgeFxPosOffset);
			}
			else
			{
				SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.CopyFx_R, targetObj.transform, _battleActionManagerVariable.DodgeFxPosOffset);
			}
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_twinkl);
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_charge_ice_m);
		}

		/// <summary>
		/// Attacker effects for an assist action. Unlike Battle_Effect it plays the dash and fade
		/// for any character type, passes 0 for the dash argument where Battle_Effect passes 20,
		/// and has no combo handling. It also runs the hit stop itself, with the same 0 → 0.05
		/// second default.
		/// </summary>
		private void Assist_Effect()
		{
			bool dashFlipFlg = false;
			Event_DashFX(dashFlipFlg, EDASHTYPE.S, charaData.eCHARATYPE, 0f, 40f);
			if (_currentMagic.VOLUMEPARM.VOLUMEFLG)
			{
				_gameManager.SetProcessing(_currentMagic.VOLUMEPARM.VOLUMEPARMS, GameManager.ECAMERATYPE.EMAINCAMERA);
			}
			switch (_currentMagic.EFADEEFFECT)
			{
			case EFADEEFFECT.NOMAL:
				Event_NomalFade();
				break;
			case EFADEEFFECT.SPECIAL:
				Event_SpecialFade();
				break;
			}
			if (_currentMagic.HITSTOPFLG)
			{
				if (_currentMagic.HITSTOPWAIT == 0f)
				{
					StartCoroutine(CoHitStop(0.05f));
				}
				else
				{
					StartCoroutine(CoHitStop(_currentMagic.HITSTOPWAIT));
				}
			}
		}

		/// <summary>
		/// Animation event. Each call uses the next entry, at fxI, of the parallel effect_subs_fx,
		/// _se, _se_default, _pos, _selftotargetwait and _volume lists, then advances fxI. Calls
		/// after the last entry return at once. The other lists must have at least as many entries
		/// as effect_subs_fx.
		/// </summary>
		public void Event_Effect_Sub()
		{
			Debug.Log(_currentMagic.ACT + "アニメーションからエフェクトが呼ばれたよ@@@@@");
			if (effect_subs_fx.Count <= fxI)
			{
				return;
			}
			float adjustY = 0f;
			float adjustX = 0f;
			if (_eFXTARGETCHARATYPE == ECHARATYPE.ENEMY)
			{
				adjustX = SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<BattleActionManager>().charaData.enemyData.FXadjustX;
				adjustY = SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<BattleActionManager>().charaData.enemyData.FXadjustY;
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(effect_subs_fx[fxI]);
			// A default SE of NONE selects the custom clip from effect_subs_se. Otherwise the clip
			// is taken from the audio master by ID. If no master clip has that ID, _actClip keeps
			// its earlier value, but no sound is started further down.
			if (effect_subs_se_default[fxI] == ESE.NONE)
			{
				_actClip = effect_subs_se[fxI];
				_actClipSub = null;
			}
			else if (SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Count((AudioSEClips c) => c.ID == effect_subs_se_default[fxI]) > 0)
			{
				_actClip = SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Find((AudioSEClips c) => c.ID == effect_subs_se_default[fxI]).CLIP;
				_actClipSub = null;
			}
			// The prefab is first attached under BattleManager in local space. SetEffectPosition
			// then re-places it and, for every position but TARGET_WITH, leaves it under
			// BattleManager.
			gameObject.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.gameObject.transform, worldPositionStays: false);
			Vector3 selfttotargetPOS = default(Vector3);
			// selfttotargetPOS is only filled for SELF_TO_TARGET and SELF_TO_TARGET_HORMING. For
			// other positions it stays at the zero vector and is not used.
			SetEffectPosition(effect_subs_pos[fxI], ref gameObject, ref selfttotargetPOS);
			gameObject.GetComponent<ParticleSystem>().Play();
			// The straight projectile starts 80 units left of and 20 above this character, then
			// tweens along a CatmullRom path to the target point over effect_subs_selftotargetwait
			// seconds.
			if (effect_subs_pos[fxI] == EFXPOS.SELF_TO_TARGET)
			{
				gameObject.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.transform, worldPositionStays: false);
				gameObject.transform.position = new Vector3(GetComponent<RectTransform>().position.x - 80f, GetComponent<RectTransform>().position.y + 20f, 0f);
				Vector3[] path = new Vector3[2]
				{
					new Vector3(GetComponent<RectTransform>().position.x - 80f, GetComponent<RectTransform>().position.y + 20f),
					selfttotargetPOS
				};
				gameObject.transform.DOPath(path, effect_subs_selftotargetwait[fxI], PathType.CatmullRom);
			}
			switch (effect_subs_pos[fxI])
			{
			case EFXPOS.SELF_TO_TARGET_HORMING:
			{
				// The start is 50 units behind this character on the side away from the target:
				// -50 when the target is a player, +50 otherwise. The first waypoint passes the
				// target by Range(60, 120) in x with a Range(-50, 50) y offset. The path then ends
				// within Range(-30, 30) of the target point on each axis.
				float startOffsetX = ((_eFXTARGETCHARATYPE != ECHARATYPE.PLAYER) ? 50 : (-50));
				gameObject.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.gameObject.transform, worldPositionStays: false);
				gameObject.transform.position = new Vector3(GetComponent<RectTransform>().position.x + startOffsetX, GetComponent<RectTransform>().position.y + 20f, 0f);
				int offsetY = CALBETECRandom.Range(-50, 50);
				int overshootX = CALBETECRandom.Range(60, 120);
				Vector3[] homingPath = new Vector3[2]
				{
					new Vector3(selfttotargetPOS.x + overshootX, selfttotargetPOS.y + offsetY),
					new Vector3(selfttotargetPOS.x + CALBETECRandom.Range(-30, 30), selfttotargetPOS.y + CALBETECRandom.Range(-30, 30))
				};
				gameObject.transform.DOPath(homingPath, effect_subs_selftotargetwait[fxI], PathType.CatmullRom);
				break;
			}
			// These cases re-place effects that SetEffectPosition has already handled. SELF_STAY
			// moves to this character's world position, and the WITH cases attach the effect to
			// this character or the target at local zero.
			case EFXPOS.SELF_STAY:
				gameObject.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.gameObject.transform);
				gameObject.transform.position = new Vector3(GetComponent<RectTransform>().position.x, GetComponent<RectTransform>().position.y);
				break;
			case EFXPOS.SELF_WITH:
				gameObject.transform.SetParent(base.gameObject.transform);
				gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
				break;
			case EFXPOS.TARGET_WITH:
				if (_eFXTARGETCHARATYPE == ECHARATYPE.PLAYER)
				{
					gameObject.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_fxSeq].GetComponent<Transform>(), worldPositionStays: false);
				}
				else
				{
					gameObject.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<Transform>(), worldPositionStays: false);
				}
				gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
				break;
			}
			// Target-relative effects on enemies are shifted by the enemy's FX adjustment. LL-size
			// enemies move a further 15 down, so FXadjustY 30 becomes 15.
			if (_eFXTARGETCHARATYPE == ECHARATYPE.ENEMY)
			{
				switch (effect_subs_pos[fxI])
				{
				case EFXPOS.TARGET:
				case EFXPOS.TARGET_OVER:
				case EFXPOS.TARGET_RANDOM:
				case EFXPOS.TARGET_WITH:
					if (SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<BattleActionManager>().charaData.enemyData.eSIZE == ESIZE.LL)
					{
						adjustY -= 15f;
					}
					gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x + adjustX, gameObject.transform.localPosition.y + adjustY);
					break;
				}
			}
			// The sound only starts if a clip was resolved above, either a non-null custom clip or
			// a master ID that exists. This is the same test used to choose _actClip.
			if (effect_subs_se_default[fxI] == ESE.NONE)
			{
				if (effect_subs_se[fxI] != null)
				{
					StartCoroutine(PlayActionSE(false));
				}
			}
			else if (SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Count((AudioSEClips c) => c.ID == effect_subs_se_default[fxI]) > 0)
			{
				StartCoroutine(PlayActionSE(false));
			}
			if (effect_subs_volume[fxI].VOLUMEFLG)
			{
				_gameManager.SetProcessing(effect_subs_volume[fxI].VOLUMEPARMS, GameManager.ECAMERATYPE.EMAINCAMERA);
			}
			// fxI only advances on calls that spawn an effect, so the next animation event uses
			// the next entry.
			fxI++;
		}

		/// <summary>
		/// Places ef for the given position type. NEAR, SELF, SELF_FOOT, SELF_LEFT and TARGET
		/// parent it to this character or the target with a fixed local offset. The *_STAY and
		/// RANGE cases only set coordinates. The SELF_TO_TARGET cases leave ef in place and only
		/// output the target point. The adjusty parameter is not read.
		/// </summary>
		private void SetEffectPosition(EFXPOS eFXPOS, ref GameObject ef, ref Vector3 selfttotargetPOS, float adjusty = 0f)
		{
			switch (eFXPOS)
			{
			case EFXPOS.NEAR:
				ef.transform.SetParent(GetComponent<Transform>(), worldPositionStays: false);
				ef.transform.localPosition = new Vector3(-60f, 0f, 0f);
				break;
			case EFXPOS.NEAR_STAY:
				ef.transform.localPosition = new Vector3(GetComponent<Transform>().position.x - 80f, GetComponent<Transform>().position.y + 20f, 0f);
				break;
			case EFXPOS.SELF:
				ef.transform.SetParent(GetComponent<Transform>(), worldPositionStays: false);
				ef.transform.localPosition = new Vector3(0f, 0f, 0f);
				break;
			case EFXPOS.SELF_STAY:
				ef.transform.localPosition = new Vector3(GetComponent<Transform>().localPosition.x, GetComponent<Transform>().localPosition.y, 0f);
				break;
			case EFXPOS.TARGET:
				if (_eFXTARGETCHARATYPE == ECHARATYPE.PLAYER)
				{
					ef.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_fxSeq].GetComponent<Transform>(), worldPositionStays: false);
				}
				else
				{
					ef.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<Transform>(), worldPositionStays: false);
					ef.transform.localScale = new Vector3(1f, 1f);
				}
				ef.transform.localPosition = new Vector3(0f, 0f, 0f);
				break;
			case EFXPOS.TARGET_WITH:
				if (_eFXTARGETCHARATYPE == ECHARATYPE.PLAYER)
				{
					ef.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_fxSeq].GetComponent<Transform>(), worldPositionStays: false);
				}
				else
				{
					ef.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<Transform>(), worldPositionStays: false);
					ef.transform.localScale = new Vector3(1f, 1f);
				}
				ef.transform.localPosition = new Vector3(0f, 0f, 0f);
				break;
			case EFXPOS.SELF_FOOT:
				ef.transform.SetParent(GetComponent<Transform>(), worldPositionStays: false);
				ef.transform.localPosition = new Vector3(0f, -80f, 0f);
				break;
			case EFXPOS.SELF_FOOT_STAY:
				// The effect sits 1.5 heights of this character's RectTransform below it, so a
				// height of 100 puts it 150 units lower.
				ef.transform.localPosition = new Vector3(GetComponent<Transform>().localPosition.x, GetComponent<Transform>().localPosition.y - GetComponent<RectTransform>().sizeDelta.y * 1.5f, 0f);
				break;
			case EFXPOS.SELF_LEFT:
				ef.transform.SetParent(GetComponent<Transform>(), worldPositionStays: false);
				ef.transform.localPosition = new Vector3(-60f, 0f, 0f);
				break;
			case EFXPOS.SELF_TO_TARGET:
			case EFXPOS.SELF_TO_TARGET_HORMING:
				if (_eFXTARGETCHARATYPE == ECHARATYPE.PLAYER)
				{
					// Player targets use the RectTransform world position. Enemy targets also add
					// the enemy's full FXadjustY to y.
					selfttotargetPOS = new Vector3(SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_fxSeq].GetComponent<RectTransform>().position.x, SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_fxSeq].GetComponent<RectTransform>().position.y);
				}
				else
				{
					selfttotargetPOS = new Vector3(SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<RectTransform>().position.x, SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<RectTransform>().position.y + SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<BattleActionManager>().charaData.enemyData.FXadjustY);
				}
				break;
			case EFXPOS.SELF_WITH:
				ef.transform.SetParent(base.gameObject.transform);
				ef.transform.localPosition = new Vector3(0f, 0f, 0f);
				break;
			case EFXPOS.RANGE:
				ef.transform.localPosition = new Vector3(-200f, 55f, 0f);
				break;
			}
			// Every position but TARGET_WITH is then moved under BattleManager. The one-argument
			// SetParent keeps the world position, so an effect placed relative to a character
			// stays where it was placed but no longer follows that character. Scale is reset to 1
			// and local z to 0. TARGET_WITH effects stay attached to their target.
			if (eFXPOS != EFXPOS.TARGET_WITH)
			{
				ef.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.gameObject.transform);
				ef.transform.localScale = new Vector3(1f, 1f);
				Vector3 localPosition = ef.transform.localPosition;
				localPosition.z = 0f;
				ef.transform.localPosition = localPosition;
			}
		}

		/// <summary>
		/// Animation event for a guard action. It spawns the magic's main FX if there is one and
		/// plays its sound. It adds a guard buff copied from the BD_GUARD master entry, with TURN
		/// set from GUARDCOUNT and Value from CalcBasePower, then pops that buff's name 40 units
		/// up. It may also apply a singular buff, refreshes the status UI and records the guard in
		/// charaData.GuardMagic.
		/// </summary>
		public void Event_Guard_Effect()
		{
			Debug.Log(_currentMagic.ACT + "アニメーションからエフェクトが呼ばれたよ@@@@@");
			if (_currentMagic.FX == null)
			{
				// _mainEffect is cleared when the magic has no FX, so it never keeps an instance
				// from an earlier guard.
				_mainEffect = null;
			}
			else
			{
				_mainEffect = UnityEngine.Object.Instantiate(_currentMagic.FX);
				GameObject ef = _mainEffect;
				Vector3 selfttotargetPOS = default(Vector3);
				SetEffectPosition(_currentMagic.EFXPOS, ref ef, ref selfttotargetPOS);
				ef.GetComponent<ParticleSystem>().Play();
			}
			if (_currentMagic.SE_DEFAULT == ESE.NONE)
			{
				if (_currentMagic.SE != null)
				{
					_actClip = _currentMagic.SE;
					StartCoroutine(PlayActionSE());
				}
			}
			else if (SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Count((AudioSEClips c) => c.ID == _currentMagic.SE_DEFAULT) > 0)
			{
				_actClip = SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Find((AudioSEClips c) => c.ID == _currentMagic.SE_DEFAULT).CLIP;
				StartCoroutine(PlayActionSE());
			}
			COMDATA.BUFFDEBUFF buffdebuff = new COMDATA.BUFFDEBUFF();
			BU.BuffDebuff buffDebuff = _buffDebuffMaster.BuffDebuffs.Find((BU.BuffDebuff bf) => bf.ID == BU.EBUFFDEBUFFID.BD_GUARD);
			buffdebuff.ID = buffDebuff.ID;
			buffdebuff.CATEGORY = buffDebuff.CATEGORY;
			buffdebuff.ENDTYPE = buffDebuff.ENDTYPE;
			buffdebuff.vALUTYPE = buffDebuff.vALUTYPE;
			buffdebuff.TURN = _currentMagic.GUARDPARM.GUARDCOUNT;
			buffdebuff.Value = SingletonMonoBehaviour<UtilityManager>.Ins.CalcBasePower(_currentMagic);
			buffdebuff.CAN_NOT_CANCELED_FLG = buffDebuff.CAN_NOT_CANCELED_FLG;
			charaData.BuffDEBuffs.Add(buffdebuff);
			string popString = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, buffDebuff.ID.ToString());
			float popPosY = 40f;
			StartCoroutine(PopOther(charaData.eCHARATYPE, charaData.SEQ, popString, EMAGICKIND.NONE, 0f, popPosY));
			// The singular buff uses the SingularBuffCOST entry that matches both the slot's
			// eSINGULAR and this magic's MP cost. That entry supplies the buff ID, turn count and
			// value. Only the four listed singular types take this path.
			if (_magicSlotData != null)
			{
				switch (_magicSlotData.ExMagic.eSINGULAR)
				{
				case ESINGULAR.BUFF_POW:
				case ESINGULAR.BUFF_SP:
				case ESINGULAR.BUFF_CRITICAL:
				case ESINGULAR.DEBUFF_BLOCK:
				{
					popPosY = _battleActionManagerVariable.PopTextAjustY;
					int abilityBuffTurn = SingletonMonoBehaviour<UtilityManager>.Ins.GetAbilityBuffTurn(base.gameObject.GetComponent<BattleActionManager>().charaData);
					MagicMaster.SingularBuffCOST singularBuffCOST = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFsC.Find((MagicMaster.SingularBuffCOST sb) => sb.eSINGULAR == _magicSlotData.ExMagic.eSINGULAR && sb.MP == _currentMagic.MPCOST);
					BU.BuffDebuffIndividualData buffDebuffIndividualData = new BU.BuffDebuffIndividualData();
					buffDebuffIndividualData.EBUFFDEBUFFID = singularBuffCOST.eBUFFDEBUFFID;
					buffDebuffIndividualData.TURN = singularBuffCOST.Turn;
					buffDebuffIndividualData.VALUE = singularBuffCOST.Value;
					SetBuffDebuff(buffDebuffIndividualData, base.gameObject, popPosY, new Vector3(_currentMagic.BUFF_DEBUFF_POP_TEXT_OFFSET.x, _currentMagic.BUFF_DEBUFF_POP_TEXT_OFFSET.y), abilityBuffTurn, 0f, new Vector3(5f, 10f));
					popPosY += _battleActionManagerVariable.PopTextAjustYNext;
					break;
				}
				}
			}
			// The status UI is refreshed after every buff change above, so it shows both the guard
			// buff and any singular buff.
			BCUIStatus.GetComponent<BDUIStatusManager>().ShowBUFFDEBUFF(false);
			// Event_GuardMagicFx reads this record later through the guarding character's
			// component. GuardSeq takes the value of _prevSEQ.
			charaData.GuardMagic.ID = _currentMagic.ID;
			charaData.GuardMagic.GuardCount = _currentMagic.GUARDPARM.GUARDCOUNT;
			charaData.GuardMagic.eGUARDEFFECTRANGE = _currentMagic.GUARDPARM.EGUARDEFFECTRANGE;
			charaData.GuardMagic.GuardSeq = _prevSEQ;
		}

		public void Event_Guard_Effect_Sub()
		{
			Event_Effect_Sub();
		}

		/// <summary>
		/// Animation event at the end of a guard sub-effect. It snaps the character back to its
		/// stored position. If it is still guarding, it clears pending triggers first so only the
		/// guard_n trigger is queued.
		/// </summary>
		public void Event_Guard_Effect_Sub_End()
		{
			base.gameObject.transform.localPosition = charaData.Pos;
			if (charaData.GuardFlg)
			{
				ResetTriggers(GetComponent<Animator>());
				GetComponent<Animator>().SetTrigger("guard_n");
			}
		}

		/// <summary>
		/// Plays the guard's counter-effect at game's local position. It runs only after a
		/// successful guard whose guarding character has a recorded guard magic. The FX and sound
		/// come from the magic named by that guard magic's GUARDPARM.GUARDID, not from the guard
		/// magic itself.
		/// </summary>
		public void Event_GuardMagicFx(GameObject game)
		{
			if (!_guardMagicSuccessFlg || _guardMagicGameObject.GetComponent<BattleActionManager>().charaData.GuardMagic.ID == EMAGICID.NONE)
			{
				return;
			}
			Magic magic = _magicMaster.MAGICs.Find((Magic mg) => mg.ID == _guardMagicGameObject.GetComponent<BattleActionManager>().charaData.GuardMagic.ID);
			Magic guardEffectMagic = _magicMaster.MAGICs.Find((Magic mg) => mg.ID == magic.GUARDPARM.GUARDID);
			if (guardEffectMagic.FX != null)
			{
				// The instance goes under BattleManager and copies game's local position. The two
				// match only when game shares the same parent space.
				GameObject gameObject = UnityEngine.Object.Instantiate(guardEffectMagic.FX);
				gameObject.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.gameObject.transform);
				gameObject.transform.localPosition = game.transform.localPosition;
				gameObject.GetComponent<ParticleSystem>().Play();
			}
			if (guardEffectMagic.SE_DEFAULT == ESE.NONE)
			{
				if (guardEffectMagic.SE != null)
				{
					_actClip = guardEffectMagic.SE;
					StartCoroutine(PlayActionSE());
				}
			}
			else if (SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Count((AudioSEClips c) => c.ID == guardEffectMagic.SE_DEFAULT) > 0)
			{
				_actClip = SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Find((AudioSEClips c) => c.ID == guardEffectMagic.SE_DEFAULT).CLIP;
				StartCoroutine(PlayActionSE());
			}
		}

		/// <summary>
		/// Animation event handler with an empty body, so calling it has no effect.
		/// </summary>
		public void Event_STARTTALK()
		{
		}
	}
}
