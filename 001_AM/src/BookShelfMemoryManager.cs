/*
 * Drives one bookshelf memory slot in the UI. Initialized stores a BookShelfMemory_In and shows
 * either the filled slot or the empty placeholder, switching to the custom cover with magic and
 * enchant icons when a cover icon is supplied. SetCover later swaps the cover between custom and
 * default, optionally with a punch-scale tween and a star particle burst. The selection marker is
 * hidden in Awake and only shown by SetSelectBook. GetSlotNo reads the stored input, so
 * Initialized must be called first.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BookShelfMemoryManager : MonoBehaviour
{
    /// <summary>
    /// Input for Initialized: EmptyFlg selects the placeholder, and a non-null covericon is what
    /// switches the slot to the custom cover.
    /// </summary>
    public class BookShelfMemory_In {
        public EBOOKTYPE eBOOKTYPE;
        public BookCover bookCover;
        public bool EmptyFlg;
        public Sprite covericon;//魔導書のカバーアイコン
        public Sprite enchanticon;//エンチャントアイコン
        /// <summary>
        /// Stays -1 unless the caller sets it; GetSlotNo returns it unchanged.
        /// </summary>
        public int slotno = -1; //追加　ここでスロット保存もしておく
    }

    public enum EBOOKTYPE {
        CHARA_SELECT,
        BOOKSHELF,
    }




    [SerializeField] private GameObject _memorySlot;
    [SerializeField] private GameObject _imageBookIcon;
    [SerializeField] private GameObject _layoutIconBase;

    /// <summary>
    /// This placeholder and _memorySlot are toggled as a pair, so exactly one of them is visible
    /// after Initialized.
    /// </summary>
    [SerializeField] private GameObject _emptymemorySlot;
    [SerializeField] private GameObject _imageEmptyFlame;
    [SerializeField] private GameObject _imageEmptyIcon;

    [SerializeField] private GameObject _magicCommandPrefab;
    [SerializeField] private GameObject _abilityIconPrefab;
    [SerializeField] private GameObject _SelectedBookIcon;

    private GameManager _gameManager;
    private BookShelfMemory_In _bookShelfMemory_In;
    private List<GameObject> _magicCmdList = new List<GameObject>();
    private List<GameObject> _abilityList = new List<GameObject>();
    [SerializeField] private Button _buttonDetail;
    [SerializeField] private Sprite _defaultCoverSprite;
    [SerializeField] private Sprite _customCoverSprite;

    [SerializeField] private GameObject _magicIcon;
    [SerializeField] private GameObject _enchantIcon;
    [SerializeField] private GameObject _starFxPrefab;

    private void Awake() {
        // Needs a scene object named GameManager; if none exists, Find returns null and
        // GetComponent throws.
        _gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        _SelectedBookIcon.SetActive(false);
    }

    public void Initialized(BookShelfMemory_In bookShelf) {
        _bookShelfMemory_In = bookShelf;
        // An empty slot shows only the placeholder and returns before any cover work, so its cover
        // sprites keep whatever they held before.
        if(bookShelf.EmptyFlg)
        {
            _memorySlot.SetActive(false);
            _emptymemorySlot.SetActive(true);
            return;
        }
        else
        {
            _memorySlot.SetActive(true);
            _emptymemorySlot.SetActive(false);
        }

        //カバー画像の変更
        if(_bookShelfMemory_In.covericon != null) {
            _imageBookIcon.GetComponent<Image>().sprite = _customCoverSprite;
            _magicIcon.SetActive(true);
            _enchantIcon.SetActive(_bookShelfMemory_In.enchanticon != null);

            _magicIcon.GetComponent<Image>().sprite = _bookShelfMemory_In.covericon;
            _enchantIcon.GetComponent<Image>().sprite = _bookShelfMemory_In.enchanticon;
        }
    }

    /// <summary>
    /// flg true writes the custom cover with mi and an optional ei; flg false restores the default
    /// cover and hides both icons. fx controls the punch and particle effect.
    /// </summary>
    public void SetCover(bool flg, Sprite mi, Sprite ei, bool fx = true) {
        //常にカバーは変更
        //カバーアイコンの設定
        if(flg) { //書き込みのセットは共通で使用する
            _imageBookIcon.GetComponent<Image>().sprite = _customCoverSprite;
            _magicIcon.SetActive(true);
            _magicIcon.GetComponent<Image>().sprite = mi;

            if(ei != null) {
                _enchantIcon.SetActive(true);
                _enchantIcon.GetComponent<Image>().sprite = ei;
            } else {
                _enchantIcon.SetActive(false);
            }
            
        } else { //クリア系はデフォルトに
            _imageBookIcon.GetComponent<Image>().sprite = _defaultCoverSprite;
            _magicIcon.SetActive(false);
            _enchantIcon.SetActive(false);
        }

        // The scale is reset to 1 before punching, because DOPunchScale returns to the scale it
        // starts from, and a call made mid-punch would otherwise settle at a leftover size.
        _imageBookIcon.transform.localScale = new Vector3(1f, 1f);
        if(fx) {
            _imageBookIcon.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.2f, 10, 1f);

            // Each call with fx creates a new star particle under the cover, scaled 1.2 and raised
            // 10 units, and plays it.
            GameObject reset =Instantiate(_starFxPrefab);
            reset.transform.SetParent(_imageBookIcon.transform);
            reset.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            reset.transform.localPosition = new Vector3(0f, 10f, 0f);
            reset.GetComponent<ParticleSystem>().Play();
        }
    }

    public void SetSelectBook() {
        _SelectedBookIcon.SetActive(true);
    }

    public Button GetDetailButton() {
        return _buttonDetail;
    }

    /// <summary>
    /// Throws if Initialized has not run yet, since the stored input is still null.
    /// </summary>
    public int GetSlotNo() {
        return _bookShelfMemory_In.slotno;
    }
}
