using CHAR;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace CAM
{
    /// <summary>
    /// An actor of a cut scene (a character, an enemy or a prop): its chara data, its shadow,
    /// the walking flags that the shadow follows, its effects and lights, the boss effect and red
    /// eyes of enemies, and the book that a character holds on the character select.
    /// </summary>
    public class CutSceneActionManager : MonoBehaviour
    {
        /// <summary>
        /// Instantiated at the eyes for PlayRedEye.
        /// </summary>
        [SerializeField] private GameObject _redEyePrefab;
        /// <summary>
        /// The book held while the character is chosen, and its glow.
        /// </summary>
        [SerializeField] private GameObject _book;
        [SerializeField] private GameObject _bookGlow;

        private CutSceneManager _cutSceneManager;
        private GameObject _bossFx;
        private GameObject _redEye;

        public CharaData charaData { get; set; } = null;
        public GameObject ShadowObject { get; set; }
        /// <summary>
        /// While the actor walks, its shadow keeps to the ground height cY.
        /// </summary>
        public bool ActionFlg { get; set; }
        public bool ActionFlg_DODGE { get; set; }
        public float cY { get; set; }
        /// <summary>
        /// The animator trigger the actor was placed with, to go back to.
        /// </summary>
        public string PrevTrigger { get; set; }
        /// <summary>
        /// True once the actor belongs to a cut (AwakeCut).
        /// </summary>
        public bool CutSceneFlg { get; private set; }

        public void Init(CutSceneManager cutSceneManager, CharaData charadata)
        {
            _cutSceneManager = cutSceneManager;
            charaData = charadata;
        }

        public void AwakeCut()
        {
            CutSceneFlg = true;
        }

        /// <summary>
        /// Plays or stops the actor's own effects.
        /// </summary>
        public void SwitchFX(bool flg)
        {
            foreach (var particle in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (flg)
                {
                    particle.Play();
                }
                else
                {
                    particle.Stop();
                }
            }
        }

        /// <summary>
        /// Turns the actor's own lights on or off.
        /// </summary>
        public void SwitchLight(bool flg)
        {
            foreach (var light2D in GetComponentsInChildren<Light2D>(true))
            {
                light2D.enabled = flg;
            }
        }

        /// <summary>
        /// Red eyes at offset from the actor's origin; false takes them away.
        /// </summary>
        public void PlayRedEye(bool flg, Vector3 offset)
        {
            if (_redEye != null)
            {
                Destroy(_redEye);
                _redEye = null;
            }
            if (!flg)
            {
                return;
            }
            _redEye = Instantiate(_redEyePrefab);
            _redEye.transform.SetParent(gameObject.transform, false);
            _redEye.transform.localPosition = offset;
            _redEye.GetComponent<ParticleSystem>().Play();
        }

        /// <summary>
        /// The boss's own effect, at its origin, following it.
        /// </summary>
        public void PlayBOSSFX(GameObject fx)
        {
            _bossFx = Instantiate(fx);
            _bossFx.transform.SetParent(gameObject.transform, false);
            _bossFx.transform.localPosition = new Vector3(0, 0, 0);
            _bossFx.GetComponent<ParticleSystem>().Play();
        }

        /// <summary>
        /// The actor fades away: its shadow, boss effect and red eyes go at once.
        /// </summary>
        public void DestroyFade()
        {
            if (ShadowObject != null)
            {
                ShadowObject.SetActive(false);
            }
            if (_bossFx != null)
            {
                Destroy(_bossFx);
                _bossFx = null;
            }
            if (_redEye != null)
            {
                Destroy(_redEye);
                _redEye = null;
            }
        }

        /// <summary>
        /// Character select: the chosen character holds its book; glowcharadata, when given, makes
        /// the book glow.
        /// </summary>
        public void SetBook(bool flg, CharaData glowcharadata = null)
        {
            _book.SetActive(flg);
            _bookGlow.SetActive(flg && glowcharadata != null);
        }
    }
}
