/*
 * Forces the dropdown's list to open downward whatever the parent transforms do. Whenever the
 * child count changes, it looks for the child named "Dropdown List". If it finds one, then every
 * frame it anchors the list to the bottom edge, sets its pivot to the top and copies the
 * template's local position.
 */
using UniRx.Triggers;
using TMPro;
using UnityEngine;
using UniRx;
using System;

namespace CALBETEC
{
    /// <summary>
    /// ドロップダウンリストの開く向きを強制的に下向きにする対応
    /// 親の変形に影響されないように調整した
    /// </summary>
    [RequireComponent(typeof(TMP_Dropdown))]
    public class DropdownListDirectionFixed : MonoBehaviour
    {
        [SerializeField] private TMP_Dropdown _dropdown;
        private void Start()
        {
            transform.ObserveEveryValueChanged( x => x.childCount )
                .Subscribe( a =>
                {
                    var trans = transform.Find("Dropdown List");
                    if (!trans)
                        return;
                    var listRect = trans.GetComponent<RectTransform>();
                    trans.UpdateAsObservable().Subscribe( _ =>
                    {
                        listRect.anchorMin = Vector2.zero;
                        listRect.anchorMax = Vector2.right;
                        listRect.pivot = new Vector2(listRect.pivot.x, 1);
                        listRect.localPosition = _dropdown.template.localPosition;
                    });
                });
        }

        void Reset()
        {
            // Fills the reference from the same GameObject when the component is added or reset in
            // the editor.
            TryGetComponent(out _dropdown);
        }
    }
}
