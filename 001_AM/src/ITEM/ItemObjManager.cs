/*
 * Drives one item cell in a UI list. Init takes view data and hides the cell through its
 * CanvasGroup when that data is null. Otherwise it shows the cell, sets the icon sprite,
 * optionally clips the icon to a mask view, adds library select listeners on the CustomButton, and
 * tints the icon by read state. The cell needs a CanvasGroup and a CustomButton. The icon child
 * needs an Image, plus a ClipRectToTarget when masking.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace ITEM
{
    public class ItemObjManager : MonoBehaviour
    {
        [SerializeField]
        public GameObject Image_item_select_under;
        [SerializeField]
        public GameObject Image_item_select_top;

        [SerializeField]
        private GameObject _pointer;

        //ポインタの表示
        public void SetPointer(bool flg)
        {
            _pointer.SetActive(flg);
        }

        #region

        ItemObjViewData _itemObjViewData;

        [SerializeField]
        private GameObject _imageItemIcon;
        /// <summary>
        /// アイテムの初期化処理
        /// どんなアイテムかをセットし、No選択の場合、非アクティブする
        /// </summary>
        /// <param name="itemObjViewData"></param>
        public void Init(ItemObjViewData itemObjViewData, GameObject MaskView = null)
        {
            _itemObjViewData = itemObjViewData;

            // Null data marks an empty slot that stays in the layout but is invisible and ignores
            // raycasts and input. The method returns before touching sprites, listeners or colour.
            if (_itemObjViewData == null)
            {
                //透明にする
                GetCanvasGroup().alpha                  = 0;
                GetCanvasGroup().blocksRaycasts         = false;
                GetCanvasGroup().interactable           = false;
                return;
            }

            //表示させる
            GetCanvasGroup().alpha = 1;
            GetCanvasGroup().blocksRaycasts = true;
            GetCanvasGroup().interactable = true;

            // With a mask view, the sprite goes on the child icon Image, which is clipped to the
            // mask's RectTransform. Without one, it goes on the root Image instead.
            if (MaskView != null)
            {
                SetClipRectToTarget(MaskView);
                this._imageItemIcon.GetComponent<Image>().sprite = _itemObjViewData.ItemData.ITEMICON;
            }
            else
            {
                //スプライトの設定
                this.GetComponent<Image>().sprite = _itemObjViewData.ItemData.ITEMICON;


            }

            //ライブラリ用イベントの登録
            if (_itemObjViewData.TouchEvent_Lib != null)
            {
                // The library touch event is registered first. The column report and the pointer
                // placement are then added to the same select event after it.
                GetCustomButton().RemoveAllAndAddListenerOnSelect(_itemObjViewData.TouchEvent_Lib);

                //自分がどこの列にいるか情報
                GetCustomButton().AddListenerOnSelect(() =>
                {
                    SingletonMonoBehaviour<LIB.LibraryManager>.Ins.SetColum(_itemObjViewData.Column);

                });

                //ポインターオブジェクト登録
                GetCustomButton().AddListenerOnSelect(() =>
                {
                    SingletonMonoBehaviour<UtilityManager>.Ins.SetPointer(this.gameObject, 20f, 20f, true, false, false, false, false);

                });

            }

            //色の変え方
            switch (_itemObjViewData.eLIBREAD)
            {
                // Read entries get the enabled system colour and unread ones the locked colour.
                // Any other state leaves the icon colour unchanged.
                case COMDATA.ELIBREAD.READ:

                    this.SetColoer(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable);
                    break;
                case COMDATA.ELIBREAD.NO_READ:

                    this.SetColoer(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAbilityLocked);
                    break;
                default:
                    break;
            }
        }

        //加工済みの色セット
        public void SetColoer(Color coloer)
        {
            _imageItemIcon.GetComponent<Image>().color = coloer;
        }

        ClipRectToTarget GetClipRectToTarget(GameObject obj)
        {
            // A null object yields null here. SetClipRectToTarget dereferences the result
            // directly, so the icon must carry a ClipRectToTarget.
            return obj?.GetComponent<ClipRectToTarget>();
        }

        //Rect取得
        RectTransform GetRectTransform(GameObject obj)
        {
            return obj?.GetComponent<RectTransform>();
        }

        //クリップ対象の設定
        public void SetClipRectToTarget(GameObject targetObj)
        {
            GetClipRectToTarget(_imageItemIcon).target = GetRectTransform(targetObj);
        }

        //CanvasGroupの取得
        CanvasGroup GetCanvasGroup()
        {
            return this.GetComponent<CanvasGroup>();
        }

        CustomButton GetCustomButton()
        {
            return this.GetComponent<CustomButton>();
        }

        #endregion
    }

    /// <summary>
    /// Input for Init. Column is reported to LibraryManager on select, and SortingOrder is not read
    /// in this class.
    /// </summary>
    public class ItemObjViewData
    {
        public Item ItemData;
        public int SortingOrder;
        public UnityAction TouchEvent_Lib;
        public COMDATA.ELIBREAD eLIBREAD;
        public int Column;
    }
}
