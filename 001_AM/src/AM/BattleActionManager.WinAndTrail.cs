/*
 * Spawns the victory summons, sets the sprite trail material and plays timing particle effects for
 * a battle character, and declares message-queue and sub-effect state fields that these methods do
 * not read. Both win methods walk the magic list of the character's current lacryma and match each
 * magic against an allow-list. Each match spawns one summon prefab under the battle screen, placed
 * by its match order in slots that alternate left and right above the character. The summon order,
 * this object's sorting order and an element are passed to SummonManager.Init.
 */
using MAGIC;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Trail2D;
using DG.Tweening;
using CHAR;


namespace AM
{
    public partial class BattleActionManager : MonoBehaviour
    {
        /// <summary>
        /// Spawns one summon per distinct allowed mage element found in the current lacryma's magic
        /// list. Returns "win_jubia" when a Gray-element summon was spawned, otherwise an empty
        /// string.
        /// </summary>
        public string PlayMageWin() {
            string tr = "";
            // The allow-list doubles as a "not yet spawned" set, because matched elements are
            // removed from it as the loop runs.
            List<COMDATA.EELEMENT> element = new List<COMDATA.EELEMENT> {
                COMDATA.EELEMENT.MAGE_LEVY
                , COMDATA.EELEMENT.MAGE_PANCER
            };

            // Gray未所持チェック
            if (SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Gray) == -1) {
                // The Gray element is allowed only when no saved character has the CH_Gray ID, so
                // owning that character suppresses both its summon and the "win_jubia" result.
                element.Add(COMDATA.EELEMENT.MAGE_GRAY);
            }

            element.Add(COMDATA.EELEMENT.MAGE_MEREDY);
            element.Add(COMDATA.EELEMENT.MAGE_ELFMAN);
            element.Add(COMDATA.EELEMENT.MAGE_LISANNA);
            element.Add(COMDATA.EELEMENT.MAGE_FRIED);
            element.Add(COMDATA.EELEMENT.MAGE_BICKSLOW);
            element.Add(COMDATA.EELEMENT.MAGE_EVERGREEN);
            element.Add(COMDATA.EELEMENT.MAGE_MAKAROV);
            element.Add(COMDATA.EELEMENT.MAGE_CANA);
            
            // Counts matches only, not magics scanned, so slot positions stay packed even when
            // non-matching magics sit between matches.
            int count = 0;

            Vector3 staPos = new Vector3();
            float addPosX = 0;
            float addPosY = 0;
            // Read once so every spawned summon gets the same base sorting order. This object must
            // have a SpriteRenderer.
            int tmpSortOrder = this.gameObject.GetComponent<SpriteRenderer>().sortingOrder;
            foreach (var mag in charaData.PlayerData.currentLacryma.MagicList) {
                // Rebuilt on every pass, so offsets never accumulate. The base point is 35 units
                // above this object's local position.
                staPos = new Vector3(this.gameObject.transform.localPosition.x,
                                    this.gameObject.transform.localPosition.y + 35, 0);
                // The magic's element comes from the GameManager magic master, looked up by the
                // magic's ID.
                var currentElement = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == mag.EMAGICID).ELEMENT;
                
                // True only while this element has not yet been spawned, so a second magic with
                // the same element is skipped.
                if (element.Count(s => s == currentElement) > 0) {
                    if (currentElement == COMDATA.EELEMENT.MAGE_GRAY) {
                        tr = "win_jubia";
                    }

                    count++;
                    // Removing the element here is what keeps each element to a single summon for
                    // the rest of the loop.
                    element.RemoveAll(s => s == currentElement);

                    #region  位置設定
                    // Odd counts go left and even counts go right, widening by 40 per pair, and
                    // the y offset is 1 for the second pair. For example, the third match sits at
                    // (x-80, y+35+1) and the fourth at (x+80, y+35+1).
                    switch (count) {
                        case 1:
                            addPosX = -40;
                            addPosY = 0;
                            break;
                        case 3:
                            addPosX = -80;
                            addPosY = 1;
                            break;
                        case 5:
                            addPosX = -120;
                            addPosY = 0;
                            break;
                        case 2:
                            addPosX = 40;
                            addPosY = 0;
                            break;
                        case 4:
                            addPosX = 80;
                            addPosY = 1;
                            break;
                    }
                    staPos.x += addPosX;
                    staPos.y += addPosY;
                    #endregion

                    var tmp_summonObj = Instantiate(_summonObjPrefab);
                    // Summons are parented to the battle screen rather than to this character, so
                    // they do not follow the character's later movement.
                    tmp_summonObj.transform.SetParent(SingletonMonoBehaviour<GameManager>.Ins.GetScreenBattle().transform);
                    // Set after parenting, so staPos is taken as a position in the battle screen's
                    // local space.
                    tmp_summonObj.transform.localPosition = staPos;
                    var tmp_summon = tmp_summonObj.GetComponent<SummonManager>();
                    // The summon receives the magic ID, its order number (1 for the first match),
                    // the shared sorting order and the matched element.
                    tmp_summon.Init(mag.EMAGICID, count, tmpSortOrder, currentElement);
                }
            }

            return tr;
        }

        /// <summary>
        /// Spawns the celestial-spirit style summons. It matches on exact magic IDs rather than
        /// elements, has no return value and no ownership check, and allows up to fifteen IDs.
        /// </summary>
        public void PlayLucyWin() {
            // Each listed ID is removed once matched, so a repeated magic ID in the lacryma spawns
            // only one summon.
            List<EMAGICID> element = new List<EMAGICID> {
                EMAGICID.MG_SummonLeo_1
                , EMAGICID.MG_SummonAries_1
                , EMAGICID.MG_SummonAquarius_1
                , EMAGICID.MG_SummonBargo_1
                , EMAGICID.MG_SummonCancer_1
                , EMAGICID.MG_SummonCapricorn_1
                , EMAGICID.MG_SummonGemini_1
                , EMAGICID.MG_SummonTaurus_1
                , EMAGICID.MG_SummonSajitarius_1
                , EMAGICID.MG_SummonScorpion_1
                , EMAGICID.MG_L_EX_03
                , EMAGICID.MG_SummonHolorogium_1
                , EMAGICID.MG_SummonNicola_1
                , EMAGICID.MG_SUMMON_LIBRA
                , EMAGICID.MG_ThekeytotheSoufinomiya
            };
            int count = 0;
            
            Vector3 staPos = new Vector3();
            float addPosX = 0;
            float addPosY = 0;
            int tmpSortOrder = this.gameObject.GetComponent<SpriteRenderer>().sortingOrder;
            foreach (var mag in charaData.PlayerData.currentLacryma.MagicList) {
                staPos = new Vector3(this.gameObject.transform.localPosition.x,
                                    this.gameObject.transform.localPosition.y + 35, 0);
                if (element.Count(s => s == mag.EMAGICID) > 0) {
                    count++;
                    element.RemoveAll(s => s == mag.EMAGICID);

                    #region  位置設定
                    // The same zigzag as PlayMageWin extended to fifteen slots. The x offset is 40
                    // times the slot's pair number, negative for odd and positive for even, and y
                    // alternates 0 and 1 per pair. For example, match 7 gives x-160, y+1, and
                    // match 14 gives x+280, y+0.
                    switch (count) {
                        case 1:
                            addPosX = -40;
                            addPosY = 0;
                            break;
                        case 3:
                            addPosX = -80;
                            addPosY = 1;
                            break;
                        case 5:
                            addPosX = -120;
                            addPosY = 0;
                            break;
                        case 7:
                            addPosX = -160;
                            addPosY = 1;
                            break;
                        case 9:
                            addPosX = -200;
                            addPosY = 0;
                            break;
                        case 11:
                            addPosX = -240;
                            addPosY = 1;
                            break;
                        case 13:
                            addPosX = -280;
                            addPosY = 0;
                            break;
                        case 15:
                            addPosX = -320;
                            addPosY = 1;
                            break;
                        case 2:
                            addPosX = 40;
                            addPosY = 0;
                            break;
                        case 4:
                            addPosX = 80;
                            addPosY = 1;
                            break;
                        case 6:
                            addPosX = 120;
                            addPosY = 0;
                            break;
                        case 8:
                            addPosX = 160;
                            addPosY = 1;
                            break;
                        case 10:
                            addPosX = 200;
                            addPosY = 0;
                            break;
                        case 12:
                            addPosX = 240;
                            addPosY = 1;
                            break;
                        case 14:
                            addPosX = 280;
                            addPosY = 0;
                            break;
                    }
                    staPos.x += addPosX;
                    staPos.y += addPosY;
                    #endregion

                    var tmp_summonObj = Instantiate(_summonObjPrefab);
                    tmp_summonObj.transform.SetParent(SingletonMonoBehaviour<GameManager>.Ins.GetScreenBattle().transform);
                    tmp_summonObj.transform.localPosition = staPos;
                    var tmp_summon = tmp_summonObj.GetComponent<SummonManager>();
                    // The element is NONE here because these summons are matched by magic ID, not
                    // by element.
                    tmp_summon.Init(mag.EMAGICID, count, tmpSortOrder, COMDATA.EELEMENT.NONE);
                }
            }
        }

        // 残像エフェクトコンポーネント設定
        public void SetTrail(ETRAIL eTRAIL)
        {
            //Trail設定
            gameObject.GetComponent<SpriteTrail>().properties.overrideRenderer = true;
            // The SpriteTrail is forced to use an override renderer first, so the chosen material
            // takes effect. ETRAIL values not listed leave the current material in place.
            switch (eTRAIL)
            {
                case ETRAIL.PLAYER:
                    gameObject.GetComponent<SpriteTrail>().properties.material = PlayerMaterial;
                    break;
                case ETRAIL.ENEMY:
                    gameObject.GetComponent<SpriteTrail>().properties.material = EnemyMaterial;
                    break;
                case ETRAIL.BOSS:
                    gameObject.GetComponent<SpriteTrail>().properties.material = BossMaterial;
                    break;
            }
        }

        /// <summary>
        /// Instantiates the particle prefab configured for the given battle timing in the system
        /// variable master. It attaches the prefab to this character and starts it playing.
        /// </summary>
        public void PlayTimingFX(EBAFXTIMING eBAFXTIMING) {
            GameObject tmp_obj = null;
            // Any timing not listed leaves tmp_obj null, and nothing is spawned.
            switch (eBAFXTIMING) {
                case EBAFXTIMING.RELOAD:
                    tmp_obj = GameObject.Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.BAFX_RELOAD);
                    break;
                case EBAFXTIMING.ACTION:
                    tmp_obj = GameObject.Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.BAFX_ACTION);
                    break;
                case EBAFXTIMING.CHAIN:
                    tmp_obj = GameObject.Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.BAFX_CHAIN);
                    break;
                case EBAFXTIMING.UNISON:
                    tmp_obj = GameObject.Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.BAFX_UNISON);
                    break;
            }

            if (tmp_obj != null) {
                // The effect is parented to this character and placed at its origin, so it moves
                // with the character.
                tmp_obj.transform.SetParent(this.gameObject.transform);
                tmp_obj.transform.localPosition = Vector3.zero;
                // The prefab's root object must carry a ParticleSystem. The effect is started
                // explicitly rather than relying on play-on-awake.
                tmp_obj.GetComponent<ParticleSystem>().Play();
            }
        }

        private Queue<BattleMassageData> messageQueue = new Queue<BattleMassageData>();
        /// <summary>
        /// A public field serialized by Unity, so a value saved in a scene or prefab overrides this
        /// 0.45 default.
        /// </summary>
        public float messageInterval = 0.45f;
        
        private Queue<ShowAbiltyData> messageQueue_ability = new Queue<ShowAbiltyData>();

        private float delay = -1f;
        // サブ効果音データ
        private List<AudioClip> effect_subs_se = new List<AudioClip>();
        private List<AUDIO.ESE> effect_subs_se_default = new List<AUDIO.ESE>();
        // サブエフェクトデータ
        private List<GameObject> effect_subs_fx = new List<GameObject>();
        private List<EFXPOS> effect_subs_pos = new List<EFXPOS>();
        // サブ効果音＆エフェクトウェイト
        private List<float> effect_subs_selftotargetwait = new List<float>();
        // サブ効果音ボリューム
        private List<VOLUMEPARM> effect_subs_volume = new List<VOLUMEPARM>();

        private int _lastAttackSeq = -1;
        public COMDATA.CoSEQ ActionCoSEQ { get; set; } = new COMDATA.CoSEQ();
        public bool BackFlg { get; set; } = true;

        private float _exORMag = 1f;
    }
}
