/*
 * Builds and runs a tabbed catalogue screen that lists magic, abilities, amulets, enemies and
 * items from the GameManager masters, marking each entry as read or unread from the save data's
 * archive records. Initialized wires the buttons, sets the title and opens tab 0. Every later tab
 * change also goes through Openlibrary, which clears the previous state, calls the builder for
 * that table's type, then shows the seen/total count and recolours the tabs. Each builder fills a
 * shared LibraryData with the two counts, packs view data into a CALBETEC.UI.Scroll.Data, hands it
 * to the Scroll.Controller on this object and fades the view in. Touching an entry runs a captured
 * callback that fills the description board (or the enemy panel) and scrolls the list so that
 * entry's row is in view. Closing resets the depth flag, invokes the caller's EndEvent and asks
 * GameManager to close the library.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using CALBETEC.UI;
using Cysharp.Threading.Tasks;

namespace LIB
{
    /// <summary>
    /// Reached elsewhere through SingletonMonoBehaviour&lt;LibraryManager&gt;.Ins; the position of
    /// each table in _libraryTables is its tab index, shared by the tab buttons, the left/right
    /// wrap, SetLibraryTabColor and every _libraryTables[_tabIndex] lookup.
    /// </summary>
    public class LibraryManager : SingletonMonoBehaviour<LibraryManager>
    {

        

        /// <summary>
        /// Order defines the tab indices; each entry should also carry a distinct eTABLE_TYPE,
        /// because the builders and EnableViewObject look tables up by type with Find, which
        /// returns the first match.
        /// </summary>
        [SerializeField] private List<LibraryTable> _libraryTables; // ライブラリテーブルのリスト
        [SerializeField] private GameObject _button_Right; // 右ボタン
        [SerializeField] private GameObject _button_Left; // 左ボタン
        /// <summary>
        /// Not wired to a click here; it is only registered in SetShortCut as the console target
        /// that labels tab selection.
        /// </summary>
        [SerializeField] private GameObject _button_Left_Right_dummy; // 左右ボタンダミー
        [SerializeField] private GameObject _button_Cancel; // キャンセルボタン
        [SerializeField] private GameObject _textTotal; // 合計テキスト
        [SerializeField] private GameObject _textTitle; // タイトルテキスト
        [SerializeField] private GameObject _objTitle; // タイトルオブジェクト
        [SerializeField] private GameObject _imageTitle; // タイトル画像

        [SerializeField] private GameObject _panelTab; // タブパネル

        [SerializeField] private GameObject _itemContainer; // アイテムコンテナ

        [SerializeField] private GameObject _book; // 本

        [SerializeField] private GameObject _flame; // フレーム


        /// <summary>
        /// Receives enemy details through LibEnemyPanel.Initialize instead of the shared
        /// description board used by the other tabs.
        /// </summary>
        [SerializeField] private GameObject _EnemyPanel; // 敵のパネル

        /// <summary>
        /// Destroyed and cleared on every tab open; if it holds anything after a build, its first
        /// element receives the selection.
        /// </summary>
        private List<GameObject> _libraryObject = new List<GameObject>(); // ライブラリオブジェクトのリスト
        /// <summary>
        /// Kept from Initialized so ScreenClose can invoke its EndEvent; until Initialized has run
        /// this is null and ScreenClose would throw on it.
        /// </summary>
        private LibraryManager_in _libraryManager_In; // ライブラリマネージャの入力データ

        /// <summary>
        /// -1 means no tab has been opened yet, so the first Openlibrary(0) is not skipped by the
        /// same-tab check; after that it holds the index of the table on screen.
        /// </summary>
        private int _tabIndex = -1;

        /// <summary>
        /// True for 0.25 seconds after each Openlibrary call (see CoWaitBack); while true,
        /// TouchScreenClose ignores close requests, so a back press arriving right after a tab
        /// switch does not close the screen.
        /// </summary>
        private bool tabnotreturn;


        // 初期化メソッド
        public void Initialized(LibraryManager_in libraryManager_In) // ライブラリマネージャを初期化するメソッド
        {
            // Paired with SwithcDepth(false) in ScreenClose.
            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(true); // ゲームマネージャの深度を切り替え
            // Stored before any button can reach ScreenClose, which reads its EndEvent.
            _libraryManager_In = libraryManager_In; // ライブラリマネージャの入力データを設定
            SetStaticButton(); // 静的ボタンを設定
            SetText(); // テキストを設定
            SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT); // キャンセルSEを設定
            // Not skipped only because _tabIndex starts at -1; it also starts the 0.25 s close
            // lock, so close requests during the screen's first quarter second are ignored.
            Openlibrary(0); // 最初のライブラリを開く
            // Runs last; SetShortCut clears any existing shortcut consoles before registering this
            // screen's.
            SetShortCut(); // ショートカットを設定
        }

        // 静的ボタンを設定するメソッド
        private void SetStaticButton() // 静的ボタンを設定するメソッド
        {
            // Close goes through TouchScreenClose, so the button obeys the same tabnotreturn lock
            // as the shortcut console.
            GetButton(_button_Cancel).RemoveAllAndAddListener(() => { TouchScreenClose(); }); // キャンセルボタンのリスナーを追加
            // false steps to the previous tab and true to the next, both wrapping at the ends of
            // _libraryTables.
            GetButton(_button_Left).RemoveAllAndAddListener(() => { TouchTabChangeButton(false); }); // 左ボタンのリスナーを追加
            GetButton(_button_Right).RemoveAllAndAddListener(() => { TouchTabChangeButton(true); }); // 右ボタンのリスナーを追加

            var itemNumber = 0; // アイテム番号を初期化
            foreach (var tableData in _libraryTables) // ライブラリテーブルをループ
            {
                // Copied into a per-iteration local for the lambda: capturing itemNumber itself
                // would make every tab button open the value left after the loop, which equals the
                // table count and is out of range.
                var currentIndex = itemNumber; // 現在のインデックスを設定
                GetButton(tableData.TabButton).RemoveAllAndAddListener(() => { Openlibrary(currentIndex); }); // タブボタンのリスナーを追加
                itemNumber++; // アイテム番号をインクリメント
            }
        }

        // 合計を表示するメソッド
        void SetTotal(LibraryData libraryData)
        {
            // Note the swap: count holds Total (visible entries) and totalcount holds Count
            // (recorded in the save); the recorded number is clamped to the total, so Count 12
            // with Total 10 shows "10/10", while Count 3 with Total 10 shows "3/10".
            var count = libraryData.Total;
            var totalcount = libraryData.Count;

            if (totalcount > count)
            {
                totalcount = count;
            }


            GetTextMeshProUGUI(_textTotal).text = totalcount.ToString() + "/" + count.ToString();
        }


        // テキストを設定するメソッド
        private void SetText()
        {
            // Title comes from the INPUT string table and is set once in Initialized, not per tab.
            GetTextMeshProUGUI(_textTitle).text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LIBRARY);
        }




        // インディケータコントローラを取得するメソッド
        private ButtonIndicatorController GetIndicatorController(GameObject obj)
        {
            // These component helpers return null through ?. when the GameObject reference is
            // null; callers such as SetStaticButton and SetLibraryTabColor use the result
            // directly.
            return obj?.GetComponent<ButtonIndicatorController>();
        }

        // ボタンを取得するメソッド
        private Button GetButton(GameObject obj)
        {
            return obj?.GetComponent<Button>();
        }

        // カスタムボタンを取得するメソッド
        private CustomButton GetCustomButton(GameObject obj)
        {
            return obj?.GetComponent<CustomButton>();
        }

        // TextMeshProUGUIを取得するメソッド
        private TextMeshProUGUI GetTextMeshProUGUI(GameObject obj)
        {
            return obj?.GetComponent<TextMeshProUGUI>();
        }

        // Imageコンポーネントを取得するメソッド
        private Image GetImage(GameObject obj)
        {
            return obj?.GetComponent<Image>();
        }






        // タブ変更ボタンを押したときの処理
        void TouchTabChangeButton(bool Flg)
        {
            // The OK sound plays on every arrow press, before the target tab is known.
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true); // OK SEを再生

            // Start from the current tab; with N tables, right from N-1 wraps to 0 and left from 0
            // wraps to N-1, e.g. with 5 tables right from 4 gives 0 and left from 0 gives 4.
            var _libraryIndex = _tabIndex;
            if (Flg == true)
            {
                _libraryIndex++;
                if (_libraryIndex >= _libraryTables.Count)
                {
                    _libraryIndex = 0;
                }
            }
            else
            {
                _libraryIndex--;
                if (_libraryIndex < 0)
                {
                    _libraryIndex = _libraryTables.Count - 1;
                }
            }


            SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT); // キャンセルSEを設定

            Openlibrary(_libraryIndex); // ライブラリを開く
        }

        // ライブラリを開くメソッド
        void Openlibrary(int index)
        {
            Debug.Log("LibraryManager Open Index : " + index);

            // Re-selecting the open tab does nothing: no rebuild, no board clearing and no cursor
            // move.
            if (_tabIndex == index) { return; } // 同じタブのときは抜ける

            // Set before the builders run, because they index _libraryTables[_tabIndex], and
            // MathScrollbarPosition_nomal reads it again when an entry is touched later.
            _tabIndex = index;

            DestroyLibraryObject(); // ライブラリオブジェクトを削除

            // Clears the previous tab's board and pointer so a description never stays on screen
            // next to a different list.
            SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard(); // 説明ボードを削除
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer(); // ポインタを離す

            ETABLE_TYPE type = _libraryTables[index].eTABLE_TYPE;

            // New per open; the builder writes Count and Total into it, and each entry's touch
            // callback captures this instance, so later touches read the totals of the build that
            // made them.
            var libraryData = new LibraryData();
            // Starts the 0.25 s close lock; the coroutine runs alongside the synchronous build
            // below.
            StartCoroutine(CoWaitBack());


            // A table type without a case builds nothing and activates no view; SetTotal then
            // shows whatever a new LibraryData holds.
            switch (type)
            {
                case ETABLE_TYPE.Magic: OpenMagiclibrary(libraryData); break; // 魔法ライブラリを開く
                case ETABLE_TYPE.Ability: OpenAbilitylibrary(libraryData); break; // アビリティライブラリを開く
                case ETABLE_TYPE.Amulet: OpenAmuletlibrary(libraryData); break; // アミュレットライブラリを開く
                case ETABLE_TYPE.Enemy: OpenEnemylibrary(libraryData); break; // エネミーライブラリを開く
                case ETABLE_TYPE.Item: OpenItemlibrary(libraryData); break; // アイテムライブラリを開く
                default: break; // デフォルトの処理
            }

            // 合計とタブの色を設定
            SetTotal(libraryData);
            // Runs after the switch: SetTotal above needs the counts the builder just wrote, and
            // the tab colours key off the _tabIndex set earlier.
            SetLibraryTabColor();

            /// 選択カーソルは一番上に合わせる
            if (0 < _libraryObject.Count)
            {
                SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT); // キャンセルSEを設定
                // Selecting the first object puts the controller or keyboard cursor on the top
                // entry.
                GetButton(_libraryObject[0]).Select();
            }
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so the 0.25 s lock lasts longer if Time.timeScale is
        /// below 1.
        /// </summary>
        IEnumerator CoWaitBack()
        {
            tabnotreturn = true;
            yield return new WaitForSeconds(0.25f);
            tabnotreturn = false;
        }

        async UniTaskVoid LoadLibraryAsync(int index)
        {
            // The loading indicator is shown and the fade panel made invisible and non-interactive
            // for the whole await; both are restored afterwards, so _FadePanel must carry a
            // CanvasGroup.
            _loadingIndicator.SetActive(true);
            _FadePanel.GetComponent<CanvasGroup>().alpha = 0;
            _FadePanel.GetComponent<CanvasGroup>().interactable = false;
            

            // Awaited, so the restore below waits for the 250 ms delay and the build inside
            // Openlibrary_switch.
            await Openlibrary_switch(index);



            _FadePanel.GetComponent<CanvasGroup>().alpha = 1;
            _FadePanel.GetComponent<CanvasGroup>().interactable = true;
            _loadingIndicator.SetActive(false);
            
        }

        /// <summary>
        /// Same sequence as Openlibrary, except it does not start the tabnotreturn lock; instead it
        /// awaits a 250 ms delay after clearing, so the old list is already destroyed and the board
        /// gone while the new one waits. An unchanged index returns at once without the delay.
        /// </summary>
        async UniTask Openlibrary_switch(int index)
        {
            Debug.Log("LibraryManager Open Index : " + index);

            if (_tabIndex == index) { return; } // 同じタブのときは抜ける

            _tabIndex = index;

            DestroyLibraryObject(); // ライブラリオブジェクトを削除

            SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard(); // 説明ボードを削除
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer(); // ポインタを離す

            ETABLE_TYPE type = _libraryTables[index].eTABLE_TYPE;

            var libraryData = new LibraryData();
            // UniTask.Delay takes milliseconds, so this is the same 0.25 s span as CoWaitBack,
            // spent before building instead of alongside it.
            await UniTask.Delay(250);



            switch (type)
            {
                case ETABLE_TYPE.Magic: OpenMagiclibrary(libraryData); break; // 魔法ライブラリを開く
                case ETABLE_TYPE.Ability: OpenAbilitylibrary(libraryData); break; // アビリティライブラリを開く
                case ETABLE_TYPE.Amulet: OpenAmuletlibrary(libraryData); break; // アミュレットライブラリを開く
                case ETABLE_TYPE.Enemy: OpenEnemylibrary(libraryData); break; // エネミーライブラリを開く
                case ETABLE_TYPE.Item: OpenItemlibrary(libraryData); break; // アイテムライブラリを開く
                default: break; // デフォルトの処理
            }

            // 合計とタブの色を設定
            SetTotal(libraryData);
            SetLibraryTabColor();

            /// 選択カーソルは一番上に合わせる
            if (0 < _libraryObject.Count)
            {
                SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT); // キャンセルSEを設定
                GetButton(_libraryObject[0]).Select();
            }
        }





        // ビューオブジェクトを有効にするメソッド
        void EnableViewObject(ETABLE_TYPE eTABLE_TYPE)
        {
            // Turns off every table's scroll view, then turns on the first table whose type
            // matches; a table of the requested type must exist in _libraryTables for the
            // SetActive call to succeed.
            foreach (var tableData in _libraryTables) { tableData.ScroollView.SetActive(false); } // すべてのビューオブジェクトを無効化

            var obj = _libraryTables.Find(lt => lt.eTABLE_TYPE == eTABLE_TYPE); // 指定されたタブタイプのビューオブジェクトを取得
            obj.ScroollView.SetActive(true); // 取得したビューオブジェクトを有効化
        }

        // 魔法ライブラリを開くメソッド
        void OpenMagiclibrary(LibraryData libraryData)
        {
            SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT); // キャンセルSEを設定

            // Found by type for MaskView, while the load further down uses
            // _libraryTables[_tabIndex]; the two are the same table when the open tab is the Magic
            // one and types are distinct.
            var obj = _libraryTables.Find(lt => lt.eTABLE_TYPE == ETABLE_TYPE.Magic); // 魔法ライブラリのテーブルを取得
            var magicList = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs; // 魔法リストを取得            
            var sa = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            // Sorts by a chain of 0/1 keys: each key moves one character ID after the entries
            // without it, and later keys only break ties left by earlier ones. Entries whose
            // character matches none of the listed IDs come first, then the listed IDs in reverse
            // key order (CH_None first, CH_Other last), each group by SEQ. The query is deferred
            // and evaluated by the foreach below.
            var orderList = magicList
            .OrderBy(m => m.eCHARAID == CHAR.ECHARAID.CH_Other ? 1 : 0)
            .ThenBy(m => m.eCHARAID == CHAR.ECHARAID.CH_Gildarts ? 1 : 0)
            .ThenBy(m => m.eCHARAID == CHAR.ECHARAID.CH_Laxus ? 1 : 0)
            .ThenBy(m => m.eCHARAID == CHAR.ECHARAID.CH_Mirajane ? 1 : 0)
            .ThenBy(m => m.eCHARAID == CHAR.ECHARAID.CH_Jubia ? 1 : 0)
            .ThenBy(m => m.eCHARAID == CHAR.ECHARAID.CH_Gajil ? 1 : 0)
            .ThenBy(m => m.eCHARAID == CHAR.ECHARAID.CH_Wendy ? 1 : 0)
            .ThenBy(m => m.eCHARAID == CHAR.ECHARAID.CH_Erza ? 1 : 0)
            .ThenBy(m => m.eCHARAID == CHAR.ECHARAID.CH_Gray ? 1 : 0)
            .ThenBy(m => m.eCHARAID == CHAR.ECHARAID.CH_Lucy ? 1 : 0)
            .ThenBy(m => m.eCHARAID == CHAR.ECHARAID.CH_Natsu ? 1 : 0)
            .ThenBy(m => m.eCHARAID == CHAR.ECHARAID.CH_None ? 1 : 0)
            .ThenBy(v => v.SEQ); // 魔法リストの順序を設定

            /// データ読み込み
            libraryData.Count = sa.archiverecord.EMAGICRECORD.Count; // アーカイブレコードのカウントを設定

            // result に、デバッグ情報が表示されていない魔法がいくつ合計あるかを取得
            libraryData.Total = magicList.Count(data => data.LIBRARY_HIDDEN_FLG == false);


            /// 見えるビューオブジェクトのみ有効化する
            EnableViewObject(ETABLE_TYPE.Magic);

            // Scroll payload for the controller; for this type only magicViewDatas is filled.
            // Count and Total above come from the length of EMAGICRECORD and the number of masters
            // not hidden from the library.
            var lc = new CALBETEC.UI.Scroll.Data();
            lc.eTABLE_TYPE = ETABLE_TYPE.Magic;
            // Matches the number of entries added below, since the loop keeps the same
            // LIBRARY_HIDDEN_FLG == false filter used for Total.
            lc.Count = libraryData.Total;
            lc.magicViewDatas = new EnhancedUI.SmallList<MagicCommandManager.MagicViewData>();
            lc.MaskView = obj.ScroollView;
            // 1-based position among visible entries in display order; the touch callbacks pass it
            // to MathScrollbarPosition_nomal to find the entry's row.
            int MagicNumber = 1;
            foreach (var magic in orderList)
            {
                if (magic.LIBRARY_HIDDEN_FLG == false)
                {
                    // Copied for the closures so each callback keeps its own position; capturing
                    // MagicNumber would give every callback the value after the loop.
                    var number = MagicNumber; // MagicNumberをローカル変数にコピー

                    var md = new MagicCommandManager.MagicViewData();
                    // A new default slot is attached to every entry; ShowMagicDescription reads
                    // its ex flag and ExMagic from it.
                    MAGIC.MagicSlotData magicSlotData = new MAGIC.MagicSlotData();
                    // Magic whose power is calculated from MP shows 0 for both cost and max MP;
                    // all others show MPCOST for both.
                    if (magic.EMAGIC_POWER_CALC_KIND == MAGIC.EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE)
                    {
                        md.Cost = 0;
                        md.CurrentMaxMp = 0;
                    }
                    else
                    {
                        md.Cost = magic.MPCOST;
                        md.CurrentMaxMp = magic.MPCOST;
                    }
                    md.Magic = magic;
                    md.magicSlotData = magicSlotData;
                    // Power value computed by UtilityManager.CalcBasePower from the master record
                    // alone.
                    md.Value = SingletonMonoBehaviour<UtilityManager>.Ins.CalcBasePower(magic);
                    md.SortingOder = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenLibraryVariable.IconSortingOder;
                    // FindIndex returns -1 when the save's magic record lacks this ID, so the
                    // entry is shown unread and its touch opens the unknown board instead of the
                    // details.
                    if (sa.archiverecord.EMAGICRECORD.FindIndex(em => em == magic.ID) == -1)
                    {
                        md.eLIBREAD = COMDATA.ELIBREAD.NO_READ;
                        md.TouchEvent_Lib = () => { ShowUnknownDescription(libraryData, number); };
                    }
                    else
                    {
                        md.eLIBREAD = COMDATA.ELIBREAD.READ;
                        // Captures md itself, so the board is built from this view data, including
                        // its slot data, when touched.
                        md.TouchEvent_Lib = () => { ShowMagicDescription(md, libraryData, number); };
                    }
                    lc.magicViewDatas.Add(md);
                    MagicNumber++;
                }
            }

            // The view is hidden before the controller reloads it and zeroed again after LoadData,
            // so it stays hidden until FadeView brings it back.
            _libraryTables[_tabIndex].ScroollView.gameObject.GetComponent<CanvasGroup>().alpha = 0f;
            // Passes the table's cell view, entries per row (ReturnCount), scroll view object and
            // row height; the same ReturnCount and ItemHeight values drive
            // MathScrollbarPosition_nomal.
            GetController().LoadData(lc, _libraryTables[_tabIndex].cellView, _libraryTables[_tabIndex].ReturnCount, _libraryTables[_tabIndex].ScroollView.gameObject, _libraryTables[_tabIndex].ItemHeight); // データをロード
            _libraryTables[_tabIndex].ScroollView.gameObject.GetComponent<CanvasGroup>().alpha = 0f;

            // Every builder starts the fade after LoadData, so a rebuilt list appears roughly 0.2
            // s later.
            StartCoroutine(FadeView(_libraryTables[_tabIndex].ScroollView.gameObject));

        }

        public IEnumerator FadeView(GameObject obj)
        {
            // Waits 0.1 s of scaled time, then DOTween fades the CanvasGroup alpha to 1 over 0.1
            // s; the object must carry a CanvasGroup.
            yield return new WaitForSeconds(0.1f);

            obj.GetComponent<CanvasGroup>().DOFade(1, 0.1f);
        }


        public void AdjustScrollbarPosition(float normalizedPosition)
        {
            // Writes straight to the current table's scrollbar; MathScrollbarPosition_nomal always
            // passes a value in 0..1.
            _libraryTables[_tabIndex].scrollbar.value = normalizedPosition;
        }

        // アビリティライブラリを開くメソッド
        void OpenAbilitylibrary(LibraryData libraryData)
        {
            // Same flow as the magic builder, except abilities keep master order with no sort and
            // each entry is set to RestManager.EVIEW_MODE.VIEWMODE.
            SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT); // キャンセルSEを設定

            var obj = _libraryTables.Find(lt => lt.eTABLE_TYPE == ETABLE_TYPE.Ability); // アビリティライブラリのテーブルを取得
            var abilityList = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES; // アビリティリストを取得
            var sa = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            /// データ読み込み
            libraryData.Count = sa.archiverecord.ABILITY_RECORD.Count; // アーカイブレコードのカウントを設定

            // result に、デバッグ情報が表示されていないアビリティがいくつ合計あるかを取得
            libraryData.Total = abilityList.Count(data => data.LIBRARY_HIDDEN_FLG == false);

            /// 見えるビューオブジェクトのみ有効化する
            EnableViewObject(ETABLE_TYPE.Ability);

            /// データ作成
            var lc = new CALBETEC.UI.Scroll.Data();
            lc.eTABLE_TYPE = ETABLE_TYPE.Ability; // タブタイプを設定
            lc.Count = libraryData.Total; // カウントを設定
            lc.abilityIconViewDatas = new EnhancedUI.SmallList<ABILITYICON.AbilityIconViewData>();
            lc.MaskView = obj.ScroollView;
            int AbilityNumber = 1;
            foreach (var ability in abilityList)
            {
                if (ability.LIBRARY_HIDDEN_FLG == false)
                {
                    // Same per-entry copy for the closures as in the magic builder.
                    var number = AbilityNumber; // AbilityNumberをローカル変数にコピー

                    var ad = new ABILITYICON.AbilityIconViewData();
                    ad.AbilityData = ability;
                    ad.eVIEW_MODE = RestManager.EVIEW_MODE.VIEWMODE; // ビューモードを設定

                    // ABILITY_RECORD decides the read state; read entries capture the ability
                    // master record for the board.
                    if (sa.archiverecord.ABILITY_RECORD.FindIndex(em => em == ability.ID) == -1)
                    {
                        ad.eLIBREAD = COMDATA.ELIBREAD.NO_READ;
                        ad.TouchEvent_Lib = () => { ShowUnknownDescription(libraryData, number); };
                    }
                    else
                    {
                        ad.eLIBREAD = COMDATA.ELIBREAD.READ;
                        ad.TouchEvent_Lib = () => { ShowAbilityDescription(ability, libraryData, number); };
                    }
                    // Incremented before Add here, unlike the magic loop; the position was already
                    // copied into number, so it still matches list order.
                    AbilityNumber++;
                    lc.abilityIconViewDatas.Add(ad);
                }
            }
            _libraryTables[_tabIndex].ScroollView.gameObject.GetComponent<CanvasGroup>().alpha = 0f;
            GetController().LoadData(lc, _libraryTables[_tabIndex].cellView, _libraryTables[_tabIndex].ReturnCount, _libraryTables[_tabIndex].ScroollView.gameObject, _libraryTables[_tabIndex].ItemHeight); // データをロード

            StartCoroutine(FadeView(_libraryTables[_tabIndex].ScroollView.gameObject));
        }

        // アミュレットライブラリを開くメソッド
        void OpenAmuletlibrary(LibraryData libraryData)
        {
            // Same flow as the ability builder, except that the recorded count gets the two
            // adjustments below and each icon carries its position in No.
            SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT); // キャンセルSEを設定

            var obj = _libraryTables.Find(lt => lt.eTABLE_TYPE == ETABLE_TYPE.Amulet); // アミュレットライブラリのテーブルを取得
            var amuletList = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets; // アミュレットリストを取得
            var sa = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            /// データ読み込み
            libraryData.Count = sa.archiverecord.EAMULETRECORD.Count(e => e != AMULET.EAMULETID.AM_NONE); // アーカイブレコードのカウントを設定

            // Count first leaves out AM_NONE entries, then drops by one more if AM_046 appears at
            // least once; e.g. a record [A, B, AM_NONE, AM_046] gives 3, then 2.
            if (sa.archiverecord.EAMULETRECORD.Count(e => e == AMULET.EAMULETID.AM_046) > 0)
            {
                libraryData.Count--;
            }


            // result に、デバッグ情報が表示されていないアミュレットがいくつ合計あるかを取得
            libraryData.Total = amuletList.Count(data => data.LIBRARY_HIDDEN_FLG == false);

            /// 見えるビューオブジェクトのみ有効化する
            EnableViewObject(ETABLE_TYPE.Amulet);

            /// データ作成
            var lc = new CALBETEC.UI.Scroll.Data();
            lc.eTABLE_TYPE = ETABLE_TYPE.Amulet; // タブタイプを設定
            lc.Count = libraryData.Total; // カウントを設定
            lc.amuletIconViewDatas = new EnhancedUI.SmallList<AMURETICON.AmuletIconViewData>();
            lc.MaskView = obj.ScroollView;
            int AmuletCount = 1;
            foreach (var amulet in amuletList)
            {
                if (amulet.LIBRARY_HIDDEN_FLG == false)
                {
                    // cnt is the per-entry copy for the closures; the same 1-based position is
                    // written to ad.No.
                    var cnt = AmuletCount; // AmuletCountをローカル変数にコピー

                    var ad = new AMURETICON.AmuletIconViewData();
                    ad.No = AmuletCount;
                    ad.AmuletData = amulet;
                    ad.eVIEW_MODE = RestManager.EVIEW_MODE.VIEWMODE; // ビューモードを設定
                    ad.SortingOrder = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenLibraryVariable.IconSortingOder;

                    // Unread amulets are also logged with their ID.
                    if (sa.archiverecord.EAMULETRECORD.FindIndex(em => em == amulet.ID) == -1)
                    {
                        Debug.Log("Unknown Amulet : " + amulet.ID);
                        ad.eLIBREAD = COMDATA.ELIBREAD.NO_READ;
                        ad.TouchEvent_Lib = () => { ShowUnknownDescription(libraryData, cnt); };
                    }
                    else
                    {
                        ad.eLIBREAD = COMDATA.ELIBREAD.READ;
                        ad.TouchEvent_Lib = () => { ShowAmuletDescription(amulet, libraryData, cnt); };
                    }
                    AmuletCount++;
                    lc.amuletIconViewDatas.Add(ad);
                }
            }

            _libraryTables[_tabIndex].ScroollView.gameObject.GetComponent<CanvasGroup>().alpha = 0f;
            GetController().LoadData(lc, _libraryTables[_tabIndex].cellView, _libraryTables[_tabIndex].ReturnCount, _libraryTables[_tabIndex].ScroollView.gameObject, _libraryTables[_tabIndex].ItemHeight); // データをロード

            StartCoroutine(FadeView(_libraryTables[_tabIndex].ScroollView.gameObject));
        }

        // アイテムライブラリを開くメソッド
        void OpenItemlibrary(LibraryData libraryData)
        {
            // Unlike the other builders, this one plays the select sound at once rather than
            // setting the cancel sound, so opening the item tab plays it on top of any arrow-press
            // sound.
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT, true); // 選択SEを再生

            var obj = _libraryTables.Find(lt => lt.eTABLE_TYPE == ETABLE_TYPE.Item); // アイテムライブラリのテーブルを取得
            var itemList = SingletonMonoBehaviour<GameManager>.Ins.itemMaster.Items; // アイテムリストを取得
            var sa = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();

            /// データ読み込み
            libraryData.Count = sa.archiverecord.ITEMRECORD.Count; // アーカイブレコードのカウントを設定

            // result に、デバッグ情報が表示されていないアイテムがいくつ合計あるかを取得
            libraryData.Total = itemList.Count(data => data.LIBRARY_HIDDEN_FLG == false);

            /// 見えるビューオブジェクトのみ有効化する
            EnableViewObject(ETABLE_TYPE.Item);

            /// データ作成
            var lc = new CALBETEC.UI.Scroll.Data();
            // Item payload: only itemObjViewDatas is filled, with the visible total as Count.
            lc.eTABLE_TYPE = ETABLE_TYPE.Item;
            lc.Count = libraryData.Total;
            lc.itemObjViewDatas = new EnhancedUI.SmallList<ITEM.ItemObjViewData>();
            lc.MaskView = obj.ScroollView;
            int ItemNumber = 1;
            foreach (var item in itemList)
            {
                if (item.LIBRARY_HIDDEN_FLG == false)
                {
                    // j is the per-entry copy of ItemNumber captured by both callbacks.
                    int j = ItemNumber;
                    var ad = new ITEM.ItemObjViewData();
                    ad.ItemData = item; // アイテムデータを設定
                    ad.SortingOrder = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenLibraryVariable.IconSortingOder;
                    // ITEMRECORD decides the read state; read items capture the item master record
                    // for the board.
                    if (sa.archiverecord.ITEMRECORD.FindIndex(em => em == item.ID) == -1)
                    {
                        ad.eLIBREAD = COMDATA.ELIBREAD.NO_READ;
                        ad.TouchEvent_Lib = () => { ShowUnknownDescription(libraryData, j); };
                    }
                    else
                    {
                        ad.eLIBREAD = COMDATA.ELIBREAD.READ;
                        ad.TouchEvent_Lib = () => { ShowItemDescription(item, libraryData, j); };
                    }
                    ItemNumber++;
                    lc.itemObjViewDatas.Add(ad);
                }
            }



            _libraryTables[_tabIndex].ScroollView.gameObject.GetComponent<CanvasGroup>().alpha = 0f;
            GetController().LoadData(lc, _libraryTables[_tabIndex].cellView, _libraryTables[_tabIndex].ReturnCount, _libraryTables[_tabIndex].ScroollView.gameObject, _libraryTables[_tabIndex].ItemHeight); // データをロード

            StartCoroutine(FadeView(_libraryTables[_tabIndex].ScroollView.gameObject));
        }

        // 敵ライブラリを開くメソッド
        void OpenEnemylibrary(LibraryData libraryData)
        {
            // Enemies become LibEnemyNamePanelManager_In entries holding only the ID and read
            // state; details are shown in _EnemyPanel instead of the description board.
            SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT); // キャンセルSEを設定

            var obj = _libraryTables.Find(lt => lt.eTABLE_TYPE == ETABLE_TYPE.Enemy); // 敵ライブラリのテーブルを取得
            var enemyList = SingletonMonoBehaviour<GameManager>.Ins.enemyMaster.ENEMYs; // 敵リストを取得
            var sa = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();

            /// データ読み込み
            libraryData.Count = sa.archiverecord.ENEMYRECORD.Count; // アーカイブレコードのカウントを設定

            // result に、デバッグ情報が表示されていない敵がいくつ合計あるかを取得
            libraryData.Total = enemyList.Count(data => data.LIBRARY_HIDDEN_FLG == false);

            /// 見えるビューオブジェクトのみ有効化する
            EnableViewObject(ETABLE_TYPE.Enemy);

            /// データ作成
            var lc = new CALBETEC.UI.Scroll.Data();
            lc.eTABLE_TYPE = ETABLE_TYPE.Enemy;
            lc.Count = libraryData.Total;
            lc.enemyDatas = new EnhancedUI.SmallList<LibEnemyNamePanelManager_In>();

            int EnemyNumber = 1;
            foreach (var enemy in enemyList)
            {
                /// オフフラの時は読み込まない
                if (enemy.LIBRARY_HIDDEN_FLG == false)
                {
                    var number = EnemyNumber; // EnemyNumberをローカル変数にコピー

                    var libEnemy = new LibEnemyNamePanelManager_In();
                    libEnemy.eENEMYID = enemy.ID;
                    // Read and unread entries both call ShowEnemyDescription; the difference
                    // travels as eLIBREAD on libEnemy, which ShowEnemyDescription forwards to the
                    // panel.
                    if (sa.archiverecord.ENEMYRECORD.FindIndex(em => em == enemy.ID) == -1)
                    {
                        libEnemy.eLIBREAD = COMDATA.ELIBREAD.NO_READ;
                        // Captures libEnemy, so the panel receives the ID and read state set just
                        // above.
                        libEnemy.TouchEvent_Lib = () => { ShowEnemyDescription(libEnemy, libraryData, number); };
                    }
                    else
                    {
                        libEnemy.eLIBREAD = COMDATA.ELIBREAD.READ;
                        libEnemy.TouchEvent_Lib = () => { ShowEnemyDescription(libEnemy, libraryData, number); };
                    }
                    EnemyNumber++;
                    lc.enemyDatas.Add(libEnemy);


                }
            }




            _libraryTables[_tabIndex].ScroollView.gameObject.GetComponent<CanvasGroup>().alpha = 0f;
            GetController().LoadData(lc, _libraryTables[_tabIndex].cellView, _libraryTables[_tabIndex].ReturnCount, _libraryTables[_tabIndex].ScroollView.gameObject, _libraryTables[_tabIndex].ItemHeight); // データをロード

            StartCoroutine(FadeView(_libraryTables[_tabIndex].ScroollView.gameObject));
        }

        // コントローラを取得するメソッド
        private CALBETEC.UI.Scroll.Controller GetController()
        {
            // Looked up on every call; the Controller must sit on the same GameObject as this
            // manager.
            return GetComponent<CALBETEC.UI.Scroll.Controller>();
        }



        // ポインタを遅延してセットするメソッド
        IEnumerator DelaySetPointer(GameObject obj)
        {
            // Waits 0.1 s of scaled time before placing the pointer on obj, passing 20f twice and
            // false for every flag.
            yield return new WaitForSeconds(0.1f);

            SingletonMonoBehaviour<UtilityManager>.Ins.SetPointer(obj, 20f, 20f, false, false, false, false, false);
        }

        // 不明な説明を表示するメソッド
        void ShowUnknownDescription(LibraryData libraryData, int number)
        {
            // Unknown board: name and effect both use the SYSTEM_UNKNOWN string, with empty
            // description and episode and the default text colour, so nothing about the entry is
            // revealed.
            Debug.Log("==> Call ShowUnknownDescription");
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT, true); // 選択SEを再生

            var Dvd = new DBOARD.DescriptionBoardViewData();
            Dvd.Type = COMDATA.EBOARD.OTHER;
            Dvd.Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UNKNOWN.ToString());
            Dvd.Desc = "";

            Dvd.Effect = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UNKNOWN.ToString());
            Dvd.EffectColor = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorTextDefult;
            Dvd.Episode = "";

            // Anchored to this object at BOARD_LIB_POS, as every board in this class is.
            SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(Dvd, gameObject, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.Utility.BOARD_LIB_POS); // 説明ボードを設定

            // Scrolls the touched entry's row into view even when the entry is unread.
            MathScrollbarPosition_nomal(libraryData, number);
        }

        // 敵の説明を表示するメソッド
        void ShowEnemyDescription(LibEnemyNamePanelManager_In en, LibraryData libraryData, int number)
        {
            Debug.Log("==> Call ShowMagicDescription");
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT, true); // 選択SEを再生

            var lep = new LibEnemyPanel_In();
            lep.eENEMYID = en.eENEMYID;
            lep.eLIBREAD = en.eLIBREAD;
            // _EnemyPanel must carry a LibEnemyPanel; it gets the enemy ID and whether it has been
            // read.
            _EnemyPanel.GetComponent<LibEnemyPanel>().Initialize(lep);

            MathScrollbarPosition_nomal(libraryData, number);
        }

        // 魔法の説明を表示するメソッド
        void ShowMagicDescription(MagicCommandManager.MagicViewData vd, LibraryData libraryData, int number)
        {
            Debug.Log("==> Call ShowMagicDescription");
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT, true); // 選択SEを再生

            var Dvd = new DBOARD.DescriptionBoardViewData();
            Dvd.Type = COMDATA.EBOARD.MAGIC;

            /// グレードは内部由来なので常に力の卵の状態で持つ
            Dvd.grade = 0;
            // Only the maximum grade comes from the magic ID; the grade shown is fixed at 0.
            Dvd.maxGrade = SingletonMonoBehaviour<UtilityManager>.Ins.MaxGrade(vd.Magic.ID);

            /// 名称
            if (vd.magicSlotData != null && vd.magicSlotData.ex)
            {
                // Ex variant: the localised magic name is passed as VALUE into the SYSTEM_EXCARD
                // format string; otherwise the plain name is used.
                var sc = new StringConv();
                sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXCARD.ToString());
                sc.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, vd.Magic.ID.ToString()); // リソースから魔法名を取得
                Dvd.Name = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(sc);
            }
            else
            {
                Dvd.Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, vd.Magic.ID.ToString()); // リソースから魔法名を取得
            }

            // キャラ専用、あるいは属性魔法ならここで属性を表示する
            var ele = "";
            // && binds tighter than ||, so the test reads: (character is neither CH_None nor
            // CH_Other) or the magic has an element.
            if (vd.Magic.eCHARAID != CHAR.ECHARAID.CH_None && vd.Magic.eCHARAID != CHAR.ECHARAID.CH_Other || vd.Magic.ELEMENT != COMDATA.EELEMENT.NONE)
            {
                /// 非属性魔法かつ対象キャラが設定されていかなければメッセージを表示
                if (vd.Magic.ELEMENT == COMDATA.EELEMENT.NONE && vd.Magic.TYPE == MAGIC.EMAGICTYPE.ATTACK && vd.Magic.MAIN_MAGICKIND == MAGIC.EMAGICKIND.NONE)
                {
                    // Character-only attack with no element and no main kind: the line is the
                    // SYSTEM_MAGIC_CHARACTER_ONLY_NONE format filled with the character's
                    // localised name. Character magic that fails both inner tests leaves ele
                    // empty.
                    var sc = new StringConv();
                    sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAGIC_CHARACTER_ONLY_NONE.ToString());
                    sc.CHARA_NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, vd.Magic.eCHARAID.ToString());
                    ele = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(sc);
                }
                else if (vd.Magic.ELEMENT != COMDATA.EELEMENT.NONE)
                {
                    /// ELEはここでこの形式で取る
                    ele = SingletonMonoBehaviour<UtilityManager>.Ins.ElementDiscription(vd.Magic);
                }
            }

            // These two IDs always use ElementDiscription, overriding whatever the checks above
            // chose.
            switch (vd.Magic.ID)
            {
                case MAGIC.EMAGICID.MG_FEINT:
                case MAGIC.EMAGICID.MG_OFFENSIVE:
                    ele = SingletonMonoBehaviour<UtilityManager>.Ins.ElementDiscription(vd.Magic);
                    break;
                default:
                    break;
            }



            // The element or character line becomes the board's Desc.
            Dvd.Desc = ele;

            // desc_sub is taken from result before result is overwritten with its main part; in
            // the sub part every '*' becomes a line break.
            var result = SingletonMonoBehaviour<UtilityManager>.Ins.GetMagicDiscription(vd.Magic.ID, vd.magicSlotData, false, null, null, false);
            var desc_sub = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegex(result).Replace("*", System.Environment.NewLine);
            result = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegexMain(result);


            Dvd.Effect = result;
            // Sub text built from the sub part, the magic's kinds, the slot's ExMagic.eSINGULAR
            // and the magic itself.
            Dvd.Effect_sub =
            SingletonMonoBehaviour<UtilityManager>.Ins.MakeDescriptionSub(desc_sub, vd.Magic.MAGICKINDs, vd.magicSlotData.ExMagic.eSINGULAR,
                                                                                            vd.Magic);

            // Auto-drop note is appended, with a line break only when sub text already exists, so
            // it never starts with an empty line.
            if (vd.Magic.AUTO_DROP)
            {
                if (Dvd.Effect_sub != "")
                {
                    Dvd.Effect_sub += System.Environment.NewLine;
                }
                Dvd.Effect_sub += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AUTO_DROP_DESC_DESC.ToString());
            }

            Dvd.EffectColor = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorTextDefult;
            Dvd.Episode = "";

            SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(Dvd, gameObject, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.Utility.BOARD_LIB_POS); // 説明ボードを設定
            MathScrollbarPosition_nomal(libraryData, number);
        }

        // アビリティの説明を表示するメソッド
        void ShowAbilityDescription(ABILITY.Ability ability, LibraryData libraryData, int number)
        {
            Debug.Log("==> Call ShowMagicDescription");
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT, true); // 選択SEを再生

            var ad = ability;
            // Name by ability ID, effect text from MakeAbilityEffect with no extra context,
            // episode text from the source volume and episode fields.
            var Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, ad.ID.ToString()); // リソースからアビリティ名を取得
            var Desc = SingletonMonoBehaviour<UtilityManager>.Ins.MakeAbilityEffect(ad, null, false);
            var Episode = SingletonMonoBehaviour<UtilityManager>.Ins.MakeVolumeAndEpisode(ad.SOURCE_VOLUME, ad.SOURCE_OTHER_FLG, ad.SOURCE_EPISODE, ad.SOURCE_EPISODE_STRING);

            var Dvd = new DBOARD.DescriptionBoardViewData();
            Dvd.Type = COMDATA.EBOARD.ABILITY;
            Dvd.Name = Name;
            Dvd.Desc = "";


            // Same main/sub split as the magic board, with '*' turned into line breaks in the sub
            // part.
            var desc_sub = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegex(Desc).Replace("*", System.Environment.NewLine);
            var result = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegexMain(Desc);

            Dvd.Effect = result;
            Dvd.Effect_sub = SingletonMonoBehaviour<UtilityManager>.Ins.MakeDescriptionSubAbility(desc_sub, ad.ID);
            // Colour comes from the ability itself, unlike the magic, unknown and item boards,
            // which use the default text colour.
            Dvd.EffectColor = SingletonMonoBehaviour<UtilityManager>.Ins.MakeAbilityEffectColor(ad);
            Dvd.Episode = Episode;
            Dvd.Ability = ad;
            // The board gets the ability and LibraryFLG true along with the text.
            Dvd.LibraryFLG = true;
            SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(Dvd, gameObject, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.Utility.BOARD_LIB_POS); // 説明ボードを設定
            MathScrollbarPosition_nomal(libraryData, number);
        }

        // アミュレットの説明を表示するメソッド
        void ShowAmuletDescription(AMULET.Amulet amulet, LibraryData libraryData, int number)
        {
            Debug.Log("==> Call ShowMagicDescription");
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT, true); // 選択SEを再生

            var amuletData = amulet;
            var Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, amuletData.ID.ToString()); // リソースからアミュレット名を取得
            var Desc = "";
            // Magic-change amulets show the target magic's name between hyphens, e.g. "-Name-";
            // this is checked only when at least one value exists.
            if (amuletData.AMULETVALUES.Count > 0 && amuletData.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.MAGIC_CHANGE)
            {
                Desc = "-" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, amuletData.AMULETVALUES[0].MagicChange.ChangeMagic.ToString()) + "-";
            }
            // Episode here holds the amulet effect text, which feeds Effect and Effect_sub below;
            // the source volume/episode text is Episode_d.
            var Episode = SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffect(amuletData);

            // Lost amulet that adds a skill other than AB_NONE and belongs to a character: the
            // name becomes the AM_LOST_16 string and Desc the added ability's enhanced magic name
            // plus "+", using the first ability with that ID.
            if (amuletData.LOSTFLG && amuletData.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.SKILL_ADD && amuletData.AMULETVALUES[0].ADD_SKILL != ABILITY.EABILITID.AB_NONE && amuletData.eCHARAID != CHAR.ECHARAID.CH_None)
            {
                Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, AMULET.EAMULETID.AM_LOST_16.ToString()); ; // リソースからアミュレット名を取得
                if (amuletData.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.SKILL_ADD)
                {
                    var ability = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == amuletData.AMULETVALUES[0].ADD_SKILL);
                    Desc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, ability.ENHANCE_MAGICID.ToString()) + "+";
                }
            }
            // Lost EX card: runs after the skill check, so when both apply, this name and Desc
            // win; Desc is the SYSTEM_EXCARD format filled with the first EX magic's name.
            if (amuletData.LOSTFLG && amuletData.AMULETVALUES[0].EXCard)
            {
                Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, AMULET.EAMULETID.AM_LOST_16.ToString()); ; // リソースからアミュレット名を取得

                var sc = new StringConv();
                sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXCARD.ToString());
                sc.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, amuletData.AMULETVALUES[0].eX_MAGIC_LIST[0].ToString());
                Desc = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(sc);
            }


            var Episode_d = SingletonMonoBehaviour<UtilityManager>.Ins.MakeVolumeAndEpisode(amuletData.SOURCE_VOLUME, amuletData.SOURCE_OTHER_FLG, amuletData.SOURCE_EPISODE, amuletData.SOURCE_EPISODE_STRING);

            var Dvd = new DBOARD.DescriptionBoardViewData();
            Dvd.Type = COMDATA.EBOARD.AMULET;
            Dvd.Name = Name;
            Dvd.Desc = Desc;

            // Same main/sub split as the other boards, applied to the effect text.
            var desc_sub = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegex(Episode).Replace("*", System.Environment.NewLine);
            var e = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegexMain(Episode);

            Dvd.Effect = e;
            Dvd.Effect_sub = SingletonMonoBehaviour<UtilityManager>.Ins.MakeDescriptionSubAmulet(desc_sub, amuletData.ID);
            Dvd.EffectColor = SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffectColor(amuletData);
            Dvd.Episode = Episode_d;
            Dvd.Amulet = amuletData;
            // The lost flag and the amulet are passed through to the board.
            Dvd.lost = amuletData.LOSTFLG;
            SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(Dvd, gameObject, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.Utility.BOARD_LIB_POS); // 説明ボードを設定
            MathScrollbarPosition_nomal(libraryData, number);
        }

        // アイテムの説明を表示するメソッド
        void ShowItemDescription(ITEM.Item item, LibraryData libraryData, int number)
        {
            Debug.Log("==> Call ShowMagicDescription");
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT, true); // 選択SEを再生

            var Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, item.ID.ToString()); // リソースからアイテム名を取得
            var Desc = "";
            // MakeItemDesc's text goes to Effect; Desc stays empty and no episode is set.
            var Episode = SingletonMonoBehaviour<UtilityManager>.Ins.MakeItemDesc(item.ID);

            var Dvd = new DBOARD.DescriptionBoardViewData();
            Dvd.Type = COMDATA.EBOARD.ITEM;
            Dvd.Name = Name;
            Dvd.Desc = Desc;
            Dvd.Effect = Episode;
            Dvd.Effect_sub = SingletonMonoBehaviour<UtilityManager>.Ins.MakeDescriptionSubItem(item.ID);
            Dvd.EffectColor = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorTextDefult;

            SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(Dvd, gameObject, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.Utility.BOARD_LIB_POS); // 説明ボードを設定
            MathScrollbarPosition_nomal(libraryData, number);
        }

        void MathScrollbarPosition_nomal(LibraryData libraryData, int number)
        {
            // Layout of the open table: entries per row and row height, the same values given to
            // LoadData.
            int lineCount = _libraryTables[_tabIndex].ReturnCount;
            float lineHeight = _libraryTables[_tabIndex].ItemHeight;
            // Integer division happens before the multiply, e.g. Total 24, ReturnCount 4,
            // ItemHeight 100 gives 600; ReturnCount must be non-zero.
            float scrollWindowHeight = ((libraryData.Total / lineCount) * lineHeight);

            int previousLIne = (number - 2) / lineCount;
            // Rows are 0-based from the 1-based number: number 9 with 4 per row gives currentLIne
            // 2 and previousLIne 1 (from 7 / 4).
            int currentLIne = (number - 1) / lineCount;

            // Whichever branch runs, the target ends as currentLIne * lineHeight, e.g. 200 for row
            // 2 at height 100.
            float scrollToHeight = 0;
            if (currentLIne > previousLIne)
            {
                scrollToHeight = currentLIne * lineHeight + 0;
            }
            else
            {
                scrollToHeight = currentLIne * lineHeight;
            }
            // Visible height taken from the scrollbar's RectTransform.
            var sw = _libraryTables[_tabIndex].scrollbar.GetComponent<RectTransform>().rect.height;
            float scrollValue = 0f;
            // When the content fits (600 against 300 here), the value stays 0; otherwise the row
            // is centred: 1 - (200 - 150) / 300 ≈ 0.833, while row 0 gives 1.5, clamped to 1, so
            // earlier rows move toward 1.
            if (scrollWindowHeight > sw)
            {
                float scrollableHeight = scrollWindowHeight - sw;
                scrollValue = Mathf.Clamp01(1f - (scrollToHeight - sw / 2) / scrollableHeight);
            }
            AdjustScrollbarPosition(scrollValue);
        }



        // ライブラリタブの色を設定するメソッド
        void SetLibraryTabColor()
        {
            // Walks tables in list order so the counter matches _tabIndex; the open tab gets
            // SystemAlphaDefult and all others SystemColorDisable.
            int index = 0; // インデックスを初期化
            foreach (var table in _libraryTables) // ライブラリテーブルをループ
            {
                if (index == _tabIndex) // 現在のインデックスがタブインデックスと等しいかをチェック
                {
                    GetImage(table.TabButton).color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAlphaDefult; // 選択されたタブの色を設定
                }
                else
                {
                    GetImage(table.TabButton).color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable; // 選択されていないタブの色を設定
                }
                index++; // インデックスをインクリメント
            }
        }

        // ライブラリオブジェクトを破棄するメソッド
        void DestroyLibraryObject()
        {
            // Unity's Destroy takes effect at the end of the frame, while the list is cleared at
            // once so no stale references stay in it.
            foreach (var obj in _libraryObject) { Destroy(obj); }
            _libraryObject.Clear();
        }


        // スクリーンを閉じるメソッド
        void TouchScreenClose()
        {
            // Ignored during the 0.25 s after a tab open; both the cancel button and the back
            // shortcut come through here.
            if (tabnotreturn)
            {
                return;
            }
            // Shortcut consoles are cleared before the screen closes.
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            ScreenClose();
        }

        void ScreenClose()
        {
            // Reverses the depth switch from Initialized, then EndEvent runs before
            // GameManager.CloseLibrary.
            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(false);
            _libraryManager_In.EndEvent.Invoke(); // スクリーンの終了イベントを呼び出し
            SingletonMonoBehaviour<GameManager>.Ins.CloseLibrary();
        }

        public void SetShortCut()
        {
            // Cleared first so this screen's consoles replace, rather than add to, those already
            // registered.
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();

            // Back console on the cancel button, calling TouchScreenClose and so obeying the same
            // lock.
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Cancel, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), false, false, "", false, false, false, 1, () => { TouchScreenClose(); }, false);
            // Tab-selection label on the dummy object with no callback.
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Left_Right_dummy, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SELECT_TAB.ToString()), false, false, "", false, false, false, 2, null, false);

            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetScreen(COMDATA.ESCREEN.LIBRARY);
        }




        public float GetViewSize()
        {
            // Row height of the open table; valid only after a tab has been opened, since
            // _tabIndex starts at -1.
            return _libraryTables[_tabIndex].ItemHeight;
        }

        public void SelectedScrollStop()
        {
            // Forwards to the controller on this object.
            GetController().SelectedObject();
        }

        public void SetColum(int i)
        {
            // Forwards the column value to the controller on this object.
            GetController().SetColum(i);
        }



        /// <summary>
        /// Only LoadLibraryAsync touches these two objects.
        /// </summary>
        [SerializeField] GameObject _loadingIndicator;
        [SerializeField] GameObject _FadePanel;

    }
}
