/*
 * Plays battle presentation effects: guard sounds and particles, a speech balloon for the current
 * magic, and buff trimming. Event_GURD starts the PlayGurd coroutine, which spawns the guard
 * effect under this object. TalkStart exits early unless the system master flag and the option
 * flag both allow balloons and the current magic has talk lines. ClearFastBuff marks one buff by
 * zeroing its TURN, then removes every entry whose TURN is zero.
 */
using System;
using System.Collections;
using System.Linq;
using BU;
using COMDATA;
using UnityEngine;
using AUDIO;
using CHAR;

namespace AM
{
    /// <summary>
    /// バトルのアクション再生
    /// </summary>
    public partial class BattleActionManager : MonoBehaviour
    {
        #region GurdEffect

        public IEnumerator SEPlayChangeSPReload()
        {
            // Delays the sound by a random time between 0 and 0.2 seconds.
            yield return new WaitForSeconds(CALBETECRandom.Range(0F, 0.2F));
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.NONE);
        }

        public void Event_SEPlayDASH()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.NONE);
        }

        public void Event_GURD()
        {
            StartCoroutine(PlayGurd());
        }

        public IEnumerator PlayGurd()
        {
            yield return null;

            _gurdFx = Instantiate(_gurdFxPrefab);
            // Passing false keeps local values, so the next line places the effect at x = -50 in
            // this object's space.
            _gurdFx.transform.SetParent(GetComponent<Transform>(), false);
            _gurdFx.transform.localPosition = new Vector3(-50, 0);
            _gurdFx.GetComponent<ParticleSystem>().Play();
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.NONE);
        }

        #endregion

        #region Fukidasi

        public void TalkStart()
        {
            if (_systemVariableMaster.ScreenBattle.Fukidashi.BattleFukidasiFlg == false)
            {
                Debug.Log("システムマスタで吹き出し無効化中");
                return;
            }

            if (_optionData.BattleFukidasiFlg == false)
            {
                Debug.Log("オプションで吹き出し無効化中");
                return;
            }

            if (_currentMagic.MAGICTALK.Count == 0)
            {
                return;
            }

            _fukidashi = Instantiate(_fukidashiPrefab);
            _fukidashi.transform.SetParent(gameObject.transform, false);

            // Picks one talk line from MAGICTALK at random.
            var r = CALBETECRandom.Range(0, _currentMagic.MAGICTALK.Count);

            var talk = _currentMagic.MAGICTALK[r];

            // 演出開始
            _fukidashi.GetComponent<FukidashiManager>().TalkStart(talk);
            // Places the balloon at the master offset plus 50 on y while it is still parented
            // here; an offset of (10, 20, 0) gives (10, 70, 0).
            _fukidashi.transform.localPosition = new Vector3(0 + _systemVariableMaster.ScreenBattle.Fukidashi.FukidashiPos.x,
                50 + _systemVariableMaster.ScreenBattle.Fukidashi.FukidashiPos.y,
                0 + _systemVariableMaster.ScreenBattle.Fukidashi.FukidashiPos.z);
            // Passing true keeps the world position, so the balloon stays where it was placed but
            // becomes a child of the BattleManager object.
            _fukidashi.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.gameObject.transform, true);
        }

        /// <summary> 優先度の低い対象バフ削除 </summary>
        /// <param name="eVALUTYPE"> 削除の対象にするバフ </param>
        /// <param name="C"> バフ、デバフを持っているキャラ </param>
        public void ClearFastBuff(EVALUTYPE_BUFFDEBUFF eVALUTYPE, CharaData C)
        {
            // 比較対象になるバフデバフ
            var ck = new System.Collections.Generic.List<BUFFDEBUFF>();
            foreach (BUFFDEBUFF bd in C.BuffDEBuffs)
            {
                if (bd.vALUTYPE == eVALUTYPE)
                {
                    ck.Add(bd);
                }
            }
            // 指定したバフデバフを持っている場合のみ削除対象を決める
            if (ck.Count != 0)
            {
                // The buff of this type with the fewest turns left is the one chosen for removal.
                var m = ck.Min((bd) => bd.TURN);
                // 削除対象を指定
                foreach (BUFFDEBUFF bd in ck)
                {
                    // Only the first buff with the minimum TURN is zeroed; with TURN values 3, 1,
                    // 1 only the first 1 is marked.
                    if (bd.TURN == m)
                    {
                        bd.TURN = 0;
                        break;
                    }
                }
            }

            // 指定したキャラの「削除対象」を、バフデバフの配列の中からすべて探して配列から削除する
            C.BuffDEBuffs.RemoveAll(bd => bd.TURN == 0);
        }

        #endregion
    }
}
