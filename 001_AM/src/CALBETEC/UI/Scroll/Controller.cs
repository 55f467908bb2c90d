using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CALBETEC.UI.Scroll
{
    /// <summary>
    /// Builds a library list: one row (CellView) per returnCount entries, itemHeight apart, in
    /// the content of the scroll view, and scrolls it to a row.
    /// </summary>
    public class Controller : MonoBehaviour
    {
        private readonly List<CellView> _rows = new List<CellView>();
        private ScrollRect _scrollRect;
        private float _itemHeight;

        /// <summary>
        /// Replaces the rows with ones built from data, and scrolls back to the top.
        /// </summary>
        public void LoadData(Data data, CellView cellView, int returnCount, GameObject scrollView, float itemHeight)
        {
            foreach (var row in _rows)
            {
                Destroy(row.gameObject);
            }
            _rows.Clear();

            _scrollRect = scrollView.GetComponent<ScrollRect>();
            _itemHeight = itemHeight;
            var content = _scrollRect.content;

            int rowCount = (data.Count + returnCount - 1) / returnCount;
            for (int i = 0; i < rowCount; i++)
            {
                var row = Instantiate(cellView, content);
                row.transform.localPosition = new Vector3(0f, -i * itemHeight);
                row.SetData(data, i * returnCount);
                _rows.Add(row);
            }
            content.sizeDelta = new Vector2(content.sizeDelta.x, rowCount * itemHeight);
            _scrollRect.verticalNormalizedPosition = 1f;
        }

        /// <summary>
        /// Scrolls so that row index is at the top of the view, as far as the list allows.
        /// </summary>
        public void SetColum(int index)
        {
            float viewHeight = ViewHeight();
            float scrollable = _rows.Count * _itemHeight - viewHeight;
            if (scrollable <= 0f)
            {
                return;
            }
            _scrollRect.verticalNormalizedPosition = 1f - Mathf.Clamp01(index * _itemHeight / scrollable);
        }

        /// <summary>
        /// Scrolls to the row of the selected object, so the list stops on it.
        /// </summary>
        public void SelectedObject()
        {
            var selected = EventSystem.current.currentSelectedGameObject;
            if (selected == null)
            {
                return;
            }
            int index = _rows.FindIndex(x => x.Contains(selected));
            if (index >= 0)
            {
                SetColum(index);
            }
        }

        private float ViewHeight()
        {
            var viewport = _scrollRect.viewport != null ? _scrollRect.viewport : (RectTransform)_scrollRect.transform;
            return viewport.rect.height;
        }
    }
}
