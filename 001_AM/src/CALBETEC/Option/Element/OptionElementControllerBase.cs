using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CALBETEC.Option.Element
{
    /// <summary>
    /// One row of the option list: its label, its cursor, and the control that takes the focus
    /// when the row is selected.
    /// </summary>
    public abstract class OptionElementControllerBase : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _textMain;
        [SerializeField] private GameObject _cursor;
        [SerializeField] protected Selectable _selectable;

        /// <summary>
        /// The list the row belongs to, set by the list in its Setup.
        /// </summary>
        public OptionListController optionListController { get; set; }

        /// <summary>
        /// True while the row keeps the input to itself (an open dropdown).
        /// </summary>
        public virtual bool isBusy => false;

        protected bool isSelected { get; private set; }

        public void SetTextMain(string text)
        {
            _textMain.text = text;
        }

        /// <summary>
        /// Shows the cursor, focuses the row's control and scrolls the list to the row.
        /// </summary>
        public virtual void Select()
        {
            isSelected = true;
            _cursor.SetActive(true);
            _selectable.Select();
            if (optionListController != null)
            {
                optionListController.scrollRect.ScrollToCentering(gameObject);
            }
        }

        public virtual void Deselect()
        {
            isSelected = false;
            _cursor.SetActive(false);
        }
    }
}
