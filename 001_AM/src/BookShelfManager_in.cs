/*
 * Plain data holder handed to a bookshelf flow, bundling its mode, target slot and character with
 * the events to invoke when the flow ends or is confirmed.
 */
using UnityEngine.Events;

/*CS0169 警告非表示*/
#pragma warning disable 0169
public class BookShelfManager_in
{
    public EBookShelfMode  EBook; //イベントタイプ
    public int slot = -1; //書き込みスロット指定
    public CHAR.CharaData GrowCharaData; //成長させるキャラ
    public UnityEvent endEvent; //終了時再生（UI使わない滝のイベント）
    public UnityEvent EndEventUI = new UnityEvent(); //終了時再生（UI使用後の処理に分岐）
    public CharaSelectManager charaSelectManager;

    public bool BM_skill; //スキルブック管理用
    public bool BM_card; //カード編成のフラグ管理用
    public UnityEvent okEvent;
}
