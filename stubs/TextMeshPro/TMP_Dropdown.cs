// Stand-in for TextMesh Pro's TMPro.TMP_Dropdown (the library is not here): the options and the chosen index; a new
// index invokes onValueChanged. A click or submit opens the list: a copy of the template named "Dropdown List".
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class OptionData
        {
            private string m_Text;

            public OptionData(string text) { m_Text = text; }

            public string text { get { return m_Text; } set { m_Text = value; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        private RectTransform m_Template;
        private int m_Value;
        private List<OptionData> m_Options = new List<OptionData>();
        private DropdownEvent m_OnValueChanged = new DropdownEvent();
        private GameObject m_Dropdown;

        public RectTransform template { get { return m_Template; } set { m_Template = value; } }
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public bool IsExpanded { get { return m_Dropdown != null && m_Dropdown.activeSelf; } }

        // Kept within the options; an unchanged index, or no options, changes nothing.
        public int value
        {
            get { return m_Value; }
            // Unlike TMP, no caption text is refreshed here; only onValueChanged is invoked.
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (var s in options) m_Options.Add(new OptionData(s));
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }

        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null || m_Template == null) return;
            // Only the template is copied: no item per option and no blocker are made, unlike TMP,
            // which fills the list from the options.
            m_Dropdown = Instantiate(m_Template.gameObject, m_Template.parent);
            m_Dropdown.name = "Dropdown List";
            m_Dropdown.SetActive(true);
        }

        public void Hide()
        {
            if (m_Dropdown == null) return;
            // Destroyed at once, where TMP fades the list out first.
            Destroy(m_Dropdown);
            m_Dropdown = null;
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }
        public virtual void OnSubmit(BaseEventData eventData) { Show(); }
    }
}
