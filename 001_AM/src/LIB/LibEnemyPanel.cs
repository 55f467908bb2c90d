/*
 * Shows one enemy's picture, optional effect and HP in the library, or a question-mark placeholder
 * when the enemy is unread. Initialize takes a LibEnemyPanel_In, looks the enemy up by ID in the
 * GameManager's enemy master, and drives the Animator, RectTransform and SpriteRenderer of the
 * single _Imange object. SetColoer tints that same SpriteRenderer. Awake hides the image, and each
 * Initialize hides it again first, so only the READ and NO_READ branches make it visible.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LIB
{
    public class LibEnemyPanel : MonoBehaviour
    {
        [SerializeField] GameObject _Imange;
        [SerializeField] GameObject _fx;
        [SerializeField] TextMeshProUGUI _textHp = default;

        LibEnemyPanel_In _LibEnemyPanel_In;
        private void Awake()
        {
            _Imange.SetActive(false);
        }

        /// <summary>スプライトキャラクターを返す</summary>
        private SpriteRenderer GetImage(GameObject obj)
        {
            return obj.GetComponent<SpriteRenderer>();
        }

        /// <summary>アニメーターを返す</summary>
        private Animator GetAnimator(GameObject obj)
        {
            return obj.GetComponent<Animator>();
        }

        public void Initialize(LibEnemyPanel_In libEnemyPanel_In) 
        {
            // The previous effect object is destroyed before a new one may be created below, so
            // repeated Initialize calls do not stack effects.
            Destroy(_fx);
            _LibEnemyPanel_In = libEnemyPanel_In;
            _Imange.SetActive(false);
           switch (libEnemyPanel_In.eLIBREAD)
            {
                case COMDATA.ELIBREAD.READ:
                    _Imange.SetActive(true);
                    GetAnimator(_Imange).enabled = true;
                    // The enemy's master entry supplies the animator controller, effect, scale,
                    // size class and HP used in the rest of this branch.
                    var enemy = SingletonMonoBehaviour<GameManager>.Ins.enemyMaster.ENEMYs.Find(en => en.ID == _LibEnemyPanel_In.eENEMYID);
                    GetAnimator(_Imange).enabled = true;
                    GetAnimator(_Imange).runtimeAnimatorController = enemy.AC_ENEMY;
                    if (enemy.SelfFX != null)
                    {
                        /*--------エフェクト表示処理--------*/
                        _fx = Instantiate(enemy.SelfFX);
                        // The effect is parented under the image with a zeroed local position, so
                        // it sits on the enemy sprite.
                        _fx.transform.SetParent(_Imange.transform);
                        _fx.transform.localPosition = new Vector3(0f, 0f, 0f);
                        _fx.GetComponent<ParticleSystem>().Play();
                        // These loops move the effect root and its direct children to layer 5;
                        // deeper descendants are not touched.
                        _fx.layer = 5;
                        foreach(Transform item in _fx.transform)
                        {
                            item.gameObject.layer = 5;
                        }
                        foreach(Transform item in _fx.transform)
                        { 
                            if(item.gameObject.GetComponent<ParticleSystem>() != null)
                            {    
                                var particleSystemRenderer = item.gameObject.GetComponent<ParticleSystemRenderer>();
                                // Only direct children that have a ParticleSystem and a sorting
                                // order of exactly 1 are raised to 60; all other orders stay as
                                // they are.
                                if(particleSystemRenderer.sortingOrder == 1)  particleSystemRenderer.sortingOrder = 60;
                            };
                        }
                    }

                    // The rect size comes from the current sprite texture's pixel size; for
                    // example, a 128x96 texture gives a sizeDelta of (128, 96).
                    _Imange.GetComponent<RectTransform>().sizeDelta = new Vector2(_Imange.GetComponent<SpriteRenderer>().sprite.texture.width, _Imange.GetComponent<SpriteRenderer>().sprite.texture.height);
                    _Imange.GetComponent<RectTransform>().localScale = enemy.LIB_SCALE;
                    SetColoer(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable);
                    _textHp.text = enemy.HP.ToString();
                    // LAV-sized enemies sit lower (y -175) than the others (y -80). The switch
                    // below then overrides the position for specific enemy IDs.
                    if (enemy.eSIZE == ENEMY.ESIZE.LAV) _Imange.GetComponent<RectTransform>().localPosition = new Vector3(302f, -175f);
                    else _Imange.GetComponent<RectTransform>().localPosition = new Vector3(302f, -80f);
                    switch (_LibEnemyPanel_In.eENEMYID)
                    {
                        case ENEMY.EENEMYID.EN_ACNOROGIA: 
                        case ENEMY.EENEMYID.EN_ACNOROGIA_EX:
                            _Imange.GetComponent<RectTransform>().localPosition = new Vector3(302f, -100f);
                            break;
                        case ENEMY.EENEMYID.EN_HADES: 
                        case ENEMY.EENEMYID.EN_IRENE: 
                        case ENEMY.EENEMYID.EN_HADES_EX:
                        case ENEMY.EENEMYID.EN_IRENE_EX:
                            _Imange.GetComponent<RectTransform>().localPosition = new Vector3(352f, -80f);
                            break;
                        case ENEMY.EENEMYID.EN_ACNOROGIA_H:
                        case ENEMY.EENEMYID.EN_ACNOROGIA_H_EX:
                            _Imange.GetComponent<RectTransform>().localPosition = new Vector3(332f, -80f);
                            break;
                        default: 
                            break;
                    }
                    break;
                case COMDATA.ELIBREAD.NO_READ:
                    // With the animator off, a fixed 64x64 question-mark sprite is shown at (304,
                    // 0) instead of the enemy animation.
                    GetAnimator(_Imange).enabled = false;
                    _Imange.SetActive(true);
                    _Imange.GetComponent<RectTransform>().sizeDelta = new Vector2(64, 64);
                    _Imange.GetComponent<RectTransform>().localPosition = new Vector3(304f, 0f);
                    GetImage(_Imange).sprite = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.ImageQuestion;
                    SetColoer(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable);
                    _textHp.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UNKNOWN.ToString());
                    break;
                // Any other read state leaves the image hidden, as it was set at the top of this
                // method.
                default:
                    break;
            }
        }

        /// <summary>
        /// Both branches above pass SystemColorEnable here.
        /// </summary>
        public void SetColoer(Color coloer)
        {
            GetImage(_Imange).color = coloer;
        }
    }
}
