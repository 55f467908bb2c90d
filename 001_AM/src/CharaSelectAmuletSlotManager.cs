/*
 * Shows one amulet slot on character select. Initialized records the slot index and picks the
 * normal or lost frame. SetAmulet shows a plus sign for an empty slot and otherwise fills the
 * icon, description and magic overlays. The icon is tinted with colors from GameManager's system
 * variables. The amulet's master record can then replace the icon with a magic icon and switch the
 * overlays to the lost sprites.
 */
using AMULET;
using UnityEngine;
using UnityEngine.UI;

public class CharaSelectAmuletSlotManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _imagePlus;

    [SerializeField]
    private GameObject _imageRemove;

    [SerializeField]
    private GameObject _imageFlame;

    [SerializeField]
    private GameObject _imageIcon;

    [SerializeField]
    private GameObject _imageIconSub;
    [SerializeField]
    private GameObject _imageMagi;

    [SerializeField]
    private GameObject _imageMagiBack;

    [SerializeField]
    private GameObject _imageFlameLost;
    [SerializeField]
    private Sprite _imageMagiLost;
    [SerializeField]
    private Sprite _imageMagiBackLost;

    [SerializeField]
    private GameObject _textDesc;

    [SerializeField]
    private GameObject _uiLine;

    /// <summary>
    /// Set only by SetAmulet on a filled slot, so an empty call keeps the previous ID.
    /// </summary>
    public EAMULETID ID { get; set; }

    public int Slot { get; set; }

    /// <summary>
    /// Only the icon is hidden here; the plus sign and overlays keep whatever state they had.
    /// </summary>
    public void Initialized(int slot, bool lost)
    {
        this.Slot = slot;
        _imageIcon.SetActive(false);
        if (lost)
        {
            _imageFlame.SetActive(false);
            _imageFlameLost.SetActive(true);
        }
        else
        {
            _imageFlame.SetActive(true);
            _imageFlameLost.SetActive(false);
        }
    }

    public void SetAmulet(Sprite sprite, EAMULETID eAMULETID, string desc, bool magi = false, Sprite sprite_magi = null, Sprite sprite_magi_sub = null, bool lost = false)
    {
        // A null sprite with lost true does not return here; the icon gets the null sprite unless
        // a branch below replaces it.
        if (sprite == null && !lost)
        {
            _imageIcon.SetActive(false);
            _imageIconSub.SetActive(false);
            _imageMagi.SetActive(false);
            _imageMagiBack.SetActive(false);
            _imagePlus.SetActive(true);
            return;
        }

        ID = eAMULETID;


        _imageIcon.SetActive(true);
        _imagePlus.SetActive(false);
        _imageIcon.GetComponent<Image>().sprite = sprite;
        _textDesc.GetComponent<TMPro.TextMeshProUGUI>().text = desc;

        // The magic sprite replaces the plain one, and the icon shrinks to 0.9 so the magic
        // overlays fit around it.
        if (magi)
        {
            _imageIcon.GetComponent<Image>().sprite = sprite_magi;
            _imageIcon.SetActive(true);
            _imageIcon.GetComponent<RectTransform>().localScale = new Vector3(0.9f, 0.9f);
            // Without a sub sprite the sub icon keeps its earlier active state, though it is still
            // tinted below.
            if (sprite_magi_sub != null)
            {
                _imageIconSub.GetComponent<Image>().sprite = sprite_magi_sub;
                _imageIconSub.SetActive(true);
                _imageIconSub.GetComponent<RectTransform>().localScale = new Vector3(0.9f, 0.9f);
            }
            _imageIcon.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemMgaiColor;
            _imageIconSub.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemMgaiColor;
            _imageMagi.SetActive(true);
            _imageMagiBack.SetActive(true);
        }
        else
        {
            // The scale is set back to 1 because the slot may have been drawn as magic by an
            // earlier call.
            _imageIcon.GetComponent<RectTransform>().localScale = new Vector3(1.0f, 1.0f);
            _imageIconSub.SetActive(false);
            _imageMagi.SetActive(false);
            _imageMagiBack.SetActive(false);
            _imageIcon.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
            _imageIconSub.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;

        }

        // Only the first AMULETVALUES entry of the matching record is checked below.
        var amulet = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find(a => a.ID == eAMULETID);
        // For a lost skill-add amulet with no icon of its own, the icon comes from the magic that
        // the added ability enhances, via ADD_SKILL and then ENHANCE_MAGICID. The overlays use the
        // lost sprites.
        if (amulet.AMULETVALUES[0].eAMULETYTYPE == EAMULETYTYPE.SKILL_ADD && amulet.LOSTFLG && amulet.ICON == null)
        {
            var magiId = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(a => a.ID == amulet.AMULETVALUES[0].ADD_SKILL).ENHANCE_MAGICID;
            _imageIcon.GetComponent<Image>().sprite = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == magiId).SPRITE_ICONA;
            _imageMagi.GetComponent<Image>().sprite = _imageMagiLost;
            _imageMagiBack.GetComponent<Image>().sprite = _imageMagiBackLost;
            _imageMagi.SetActive(true);
            _imageMagiBack.SetActive(true);
        }

        // This check runs after the lost one, so when both apply, the icon of the first EX magic
        // is the one left showing.
        if (amulet.AMULETVALUES[0].EXCard)
        {
            var magiId = amulet.AMULETVALUES[0].eX_MAGIC_LIST[0];
            _imageIcon.GetComponent<Image>().sprite = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == magiId).SPRITE_ICONA;
            _imageMagi.GetComponent<Image>().sprite = _imageMagiLost;
            _imageMagiBack.GetComponent<Image>().sprite = _imageMagiBackLost;
            _imageMagi.SetActive(true);
            _imageMagiBack.SetActive(true);
        }
    }
}
