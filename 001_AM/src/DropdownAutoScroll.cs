/*
 * Keeps the open list of a TMP_Dropdown scrolled so the highlighted option stays in view during
 * keyboard or controller navigation. Update notices the list opening and starts SetupScrollRect,
 * which finds the list's ScrollRect and content, waits for layout, scrolls once to the current
 * value and starts a monitor coroutine. After that, Update scrolls whenever the EventSystem
 * selection changes. ScrollToSelected turns an item's position into a normalized target, and
 * ApplyScroll animates to it, stopping if the list closes. Closing the list clears the setup flag
 * so the next opening searches again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using TMPro;

/// <summary>
/// Dropdown の選択項目を取得し、リストを自動スクロールする
/// </summary>
public class DropdownAutoScroll : MonoBehaviour
{
    /// <summary>
    /// Dropdown
    /// </summary>
    public TMP_Dropdown dropdown;
    /// <summary>
    /// ScrollRect
    /// </summary>
    private ScrollRect scrollRect;
    /// <summary>
    /// コンテント
    /// </summary>
    private RectTransform content;

    /// <summary>
    /// 最後の選択したアイテム
    /// </summary>
    private GameObject lastSelectedItem = null;
    /// <summary>
    /// セットアップ完了判定
    /// </summary>
    private bool isSetupComplete = false;
    /// <summary>
    /// 一度だけ実行したい処理
    /// </summary>
    private bool hasScrolledInitially = false;
    /// <summary>
    /// 一度だけ実行したい処理
    /// </summary>
    private bool hasScrolledOnSelectionChange = false;

    /// <summary>
    /// One-shot request read by LateUpdate, which clears it and scrolls to the current value while
    /// the list is open.
    /// </summary>
    private bool applyScrollInLateUpdate = false;  // LateUpdate で適用かのフラグ
    private bool shouldApplyScroll = false;        // 1フレーム後に適用するかのフラグ

    void Start()
    {
        if (dropdown != null)
            dropdown.onValueChanged.AddListener(OnDropdownValueChanged);
    }

    void Update()
    {
        if (dropdown.IsExpanded) // Dropdown が開いている時のみ処理
        {
            // Until isSetupComplete turns true, one SetupScrollRect coroutine is started for each
            // frame the list is open.
            if (!isSetupComplete)
                StartCoroutine(SetupScrollRect());

            GameObject selectedObject = EventSystem.current.currentSelectedGameObject;

            // lastSelectedItem is not reset on close, so reopening with the same item still
            // selected does not scroll here; the initial scroll in SetupScrollRect covers that
            // case.
            if (isSetupComplete && selectedObject != null && selectedObject != lastSelectedItem)
            {
                lastSelectedItem = selectedObject;
                ScrollToSelected(selectedObject);
            }
        }
        else
        {
            isSetupComplete = false; // Dropdown が閉じたらセットアップを解除
        }
    }
    /// <summary>
    /// Only logs the chosen index; scrolling does not depend on it.
    /// </summary>
    private void OnDropdownValueChanged(int index)
    {
        Debug.Log($"[DEBUG] 項目が選択されました: {index}");
    }

    /// <summary>
    /// 現在の EventSystem の選択項目に基づいて、ドロップダウンのリストをスクロール調整する
    /// </summary>
    private void ScrollToSelected(GameObject selectedItem)
    {
        // Calls made before setup finishes only log an error and leave the scroll position
        // unchanged.
        if (!isSetupComplete || scrollRect == null || content == null)
        {
            Debug.LogError("ScrollRectまたはContentが設定されていません (ScrollToSelectedが実行されるタイミングが早すぎる)");
            return;
        }

        RectTransform selectedRect = selectedItem.GetComponent<RectTransform>();
        if (selectedRect == null)
        {
            Debug.LogError("選択した項目の RectTransform が見つかりません");
            return;
        }

        // **スクロール位置を計算**
        float selectedPosY = Mathf.Abs(selectedRect.anchoredPosition.y);
        float viewportHeight = scrollRect.viewport.rect.height;
        float contentHeight = content.rect.height;

        Debug.Log($"[DEBUG] selectedPosY={selectedPosY}, viewportHeight={viewportHeight}, contentHeight={contentHeight}");

        // **スクロール範囲を計算**
        float maxScrollHeight = contentHeight - viewportHeight;
        // When content fits inside the viewport there is nothing to scroll, and returning here
        // also keeps the division below from dividing by zero.
        if (maxScrollHeight <= 0)
        {
            Debug.LogWarning("スクロール可能な範囲がありません");
            return;
        }

        // **スクロール位置を適切に調整**
        float adjustedTargetScrollY = Mathf.Clamp(selectedPosY - (viewportHeight / 2f), 0, maxScrollHeight);

        // **スクロールバーの正規化座標に変換**
        float normalizedScrollY = 1f - (adjustedTargetScrollY / maxScrollHeight);

        Debug.Log($"[DEBUG] 修正後 targetScrollY={adjustedTargetScrollY}, normalizedScrollY={normalizedScrollY}");

        // **アニメーション付きスクロール**
        StartCoroutine(ApplyScroll(normalizedScrollY));
    }

    /// <summary>
    /// ScrollRect と Content を取得し、スクロール処理を準備する
    /// </summary>
    private IEnumerator SetupScrollRect()
    {
        float elapsedTime = 0f;
        float timeout = 1.0f;  // 最大 1秒待機

        while (scrollRect == null && elapsedTime < timeout)
        {
            // The list is looked up as a child named "Dropdown List" under the dropdown, and the
            // search repeats until that child exists.
            Transform scrollViewTransform = dropdown.transform.Find("Dropdown List");

            if (scrollViewTransform != null)
            {
                scrollRect = scrollViewTransform.GetComponentInChildren<ScrollRect>();
                content = scrollRect?.content;
            }

            if (scrollRect != null && content != null)
            {
                isSetupComplete = true;
                Debug.Log("ScrollRect と Content の取得成功！");

                // Two frames with forced canvas updates let the list's layout settle, so the sizes
                // read by ScrollToSelected are current.
                yield return null; // 次のフレームまで待つ
                Canvas.ForceUpdateCanvases(); // UI の再計算

                yield return null; // もう1フレーム待つ
                Canvas.ForceUpdateCanvases(); // 再度 UI 再計算を確実に適用

                // The initial scroll targets the option for dropdown.value rather than the
                // EventSystem selection. It runs once per opening because
                // MonitorFirstSelectionChange clears the flag on close.
                if (!hasScrolledInitially)
                {
                    hasScrolledInitially = true;
                    Debug.Log("[DEBUG] 初回スクロール適用");
                    ScrollToSelected(GetCurrentSelectedOption());
                }

                // **カーソル移動時のスクロール処理を監視**
                StartCoroutine(MonitorFirstSelectionChange());

                yield break;
            }

            // elapsedTime grows by a fixed 0.1 per attempt, so the search gives up after about ten
            // tries.
            elapsedTime += 0.1f;
            yield return new WaitForSeconds(0.1f); // 0.1秒待って再検索
        }

        // **どうしても ScrollRect, Content が見つからない場合のエラー出力**
        if (scrollRect == null || content == null)
        {
            Debug.LogError("ScrollRectまたはContentが取得できませんでした。Hierarchyを確認してください。");
        }
    }

    /// <summary>
    /// 初回のカーソル移動を監視し、うまく動かない場合は強制的にスクロールを適用
    /// </summary>
    private IEnumerator MonitorFirstSelectionChange()
    {
        Debug.Log("[DEBUG] カーソル移動監視開始");

        GameObject lastSelected = EventSystem.current.currentSelectedGameObject;

        while (dropdown.IsExpanded)
        {
            if (EventSystem.current.currentSelectedGameObject != lastSelected)
            {
                lastSelected = EventSystem.current.currentSelectedGameObject;
                // Only the first selection change of an opening is scrolled here; later changes
                // are handled by Update.
                if (!hasScrolledOnSelectionChange && lastSelected != null)
                {
                    hasScrolledOnSelectionChange = true; // **カーソル移動時にスクロールを実行**
                    Debug.Log("[DEBUG] カーソル移動時の `ScrollToSelected()` 適用");
                    ScrollToSelected(lastSelected);
                }
            }

            yield return null; // 毎フレームチェック
        }

        // **ドロップダウンが閉じたらリセット**
        hasScrolledInitially = false;
        hasScrolledOnSelectionChange = false;
        Debug.Log("[DEBUG] カーソル移動監視終了（Dropdown が閉じられた）");
    }

    /// <summary>
    /// 選択変更を1回限り即時検出し、即座にスクロール
    /// </summary>
    private IEnumerator ImmediateSelectionChangeMonitor()
    {
        Debug.Log("[DEBUG] カーソル移動監視開始");

        GameObject lastSelected = EventSystem.current.currentSelectedGameObject;

        while (dropdown.IsExpanded)
        {
            if (EventSystem.current.currentSelectedGameObject != lastSelected)
            {
                lastSelected = EventSystem.current.currentSelectedGameObject;

                Debug.Log("[DEBUG] カーソル移動検出、即時 `ScrollToSelected()` を適用");
                // Unlike the other monitors, this one scrolls on every change, and it targets the
                // option for dropdown.value rather than the newly selected object.
                ScrollToSelected(GetCurrentSelectedOption());

            }

            yield return null; // 毎フレームチェック
        }

        // **ドロップダウンが閉じたらリセット**
        hasScrolledInitially = false;
        Debug.Log("[DEBUG] カーソル移動監視終了（Dropdown が閉じられた）");
    }

    /// <summary>
    /// EventSystem の currentSelectedGameObject が変更されるまで待機
    /// </summary>
    private IEnumerator WaitForNavigationStart()
    {
        Debug.Log("[DEBUG] EventSystem のナビゲーション開始を待機");

        GameObject initialSelection = EventSystem.current.currentSelectedGameObject;
        float timeout = 1.0f;
        float elapsedTime = 0f;

        while (elapsedTime < timeout)
        {
            if (EventSystem.current.currentSelectedGameObject != initialSelection)
            {
                Debug.Log("[DEBUG] EventSystem のナビゲーションが開始されたため `ScrollToSelected()` を適用");
                ScrollToSelected(GetCurrentSelectedOption());

                // 継続的にナビゲーションを監視
                StartCoroutine(MonitorSelectionChange());
                yield break;
            }

            // The timeout counts real frame time, so the wait ends about one second after it
            // starts if the selection never changes.
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        Debug.LogWarning("[DEBUG] EventSystem のナビゲーションが開始されずにタイムアウト");
    }

    /// <summary>
    /// カーソル移動を監視し、カーソルが変わるたびに `ScrollToSelected()` を実行
    /// </summary>
    private IEnumerator MonitorSelectionChange()
    {
        Debug.Log("[DEBUG] カーソル移動監視開始");

        GameObject lastSelected = EventSystem.current.currentSelectedGameObject;

        while (dropdown.IsExpanded)
        {
            if (EventSystem.current.currentSelectedGameObject != lastSelected)
            {
                lastSelected = EventSystem.current.currentSelectedGameObject;
                // Shares hasScrolledOnSelectionChange with MonitorFirstSelectionChange, so only
                // one first-move scroll happens per opening, whichever monitor sees the change.
                if (!hasScrolledOnSelectionChange)
                {
                    hasScrolledOnSelectionChange = true; // **カーソル移動時にスクロールを実行**
                    Debug.Log("[DEBUG] カーソル移動時の `ScrollToSelected()` 適用");
                    ScrollToSelected(GetCurrentSelectedOption());
                }
            }

            yield return null; // 毎フレームチェック
        }

        // **ドロップダウンが閉じたらリセット**
        hasScrolledInitially = false;
        hasScrolledOnSelectionChange = false;
        Debug.Log("[DEBUG] カーソル移動監視終了（Dropdown が閉じられた）");
    }

    void LateUpdate()
    {
        if (applyScrollInLateUpdate && dropdown.IsExpanded)
        {
            applyScrollInLateUpdate = false; // **1回のみ実行でフラグをリセット**
            ScrollToSelected(GetCurrentSelectedOption());
        }
    }

    /// <summary>
    /// ドロップダウンのレイアウト更新が完了してからスクロール適用
    /// </summary>
    private IEnumerator WaitForFinalLayoutUpdate()
    {
        yield return new WaitForSeconds(0.3f); // **レイアウトが完全に更新されるのを待つ**
        // Waits 0.3 s and then for the end of that frame before scrolling.
        yield return new WaitForEndOfFrame();

        ScrollToSelected(GetCurrentSelectedOption());

        // **ScrollRect のスクロールバーを強制適用**
        if (scrollRect != null && scrollRect.verticalScrollbar != null)
        {
            // The top value is set immediately, but ApplyScroll reads its start position only
            // after its own 0.2 s wait, so the animation then runs from the top to the computed
            // target.
            scrollRect.verticalScrollbar.value = 1f; // **最上部に強制スクロール**
            Debug.Log("[DEBUG] Scrollbar.value を 1 に強制適用");
        }
    }

    /// <summary>
    /// スクロールを適用するが、Dropdown が閉じた場合は途中で停止
    /// </summary>
    private IEnumerator ApplyScroll(float normalizedScrollY)
    {
        yield return new WaitForSeconds(0.2f); // **少し長めに待機し、UI の安定を確保**

        float duration = 0.2f;
        float elapsedTime = 0f;
        // The start value is read after the wait, so the animation begins from wherever the list
        // sits at that moment, or from 0 if no ScrollRect is known.
        float startValue = scrollRect != null ? scrollRect.verticalNormalizedPosition : 0f;

        while (elapsedTime < duration)
        {
            // **Dropdown が閉じていたらスクロール中止**
            if (!dropdown.IsExpanded)
            {
                Debug.Log("[DEBUG] Dropdownが閉じられたため、ApplyScrollを中止");
                yield break;
            }

            elapsedTime += Time.deltaTime;
            if (scrollRect != null)
            {
                // Mathf.Lerp clamps t to 1, so overshooting the duration on the last frame still
                // lands on the target; at 0.1 s of 0.2 s the position is halfway.
                scrollRect.verticalNormalizedPosition = Mathf.Lerp(startValue, normalizedScrollY, (elapsedTime / duration));
            }
            yield return null;
        }

        if (scrollRect != null)
        {
            scrollRect.verticalNormalizedPosition = normalizedScrollY; // 最終位置を明示的に適用
        }

        Debug.Log($"[DEBUG] スクロール適用: {normalizedScrollY}");
    }


    private GameObject GetCurrentSelectedOption()
    {
        // The option index plus one (skipping the item template) is used as the child index
        // under content. Out-of-range values return null.
        int index = dropdown.value;
        // With three options, content has four children, so values 0 to 2 map to children 1 to 3
        // and any other value returns null.
        if (content != null && index >= 0 && index + 1 < content.childCount)
        {
            return content.GetChild(index + 1).gameObject;
        }
        return null;
    }
}
