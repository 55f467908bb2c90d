/*
 * Restores UI selection each frame once it drops to null. Update remembers the last selected
 * object in PreTarget, and when the EventSystem reports nothing selected, it selects that object
 * again. SetInhibit pauses both the remembering and the restoring, for moments when a brief loss
 * of focus is expected.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Common
{
	/// <summary>
	/// マウス操作をして特定の状況下でEventSystemがロストしてしまい、右スティツク操作ができなくなるのを防ぐ。
	/// Version 1.0 2021/02/28
	/// </summary>
	/// <remarks>
	/// EventSyatemがロストするかどうかはロストした後に他のボタンにカーソルをかけてクリックしてもらえないとそのタイミングが不明なのだ。
	/// </remarks>
	/// <remarks>
	/// サンプルの左右ボタンで確認したがタブクリック時や、シーン移行完了時も起こることがあったのでその場合はInhibit_flgにてEventSystemのチェックをしないようにできる。
	/// </remarks>
	public class EventSystemCheckerManager : SingletonMonoBehaviour<EventSystemCheckerManager>
	{
		[SerializeField] private DebugLog.LogColors _logColor = DebugLog.LogColors.black;
		
		/// <summary>フォーカスを一時的にロストしてもイベントシステムをチェックしない設定(trueの時はなにもさせない)</summary>
		public bool Inhibit_flg;
		/// <summary>フォーカスのロストする直前のオブジェクトを格納しておく変数</summary>
		public GameObject PreTarget;

		void Update ()
		{
			// While inhibited, PreTarget is frozen too, so if nothing is selected on the first
			// frame after release, the object remembered before the pause is restored.
			if (Inhibit_flg)
			{
				return;
			}

			// フォーカスのあったオブジェクトをPreTarget変数に先に更新しておく。最後にフォーカスがあったオブジェクトです。
			if (EventSystem.current.currentSelectedGameObject != null)
			{
				PreTarget = EventSystem.current.currentSelectedGameObject;
			}

			// フォーカスのあるオブジェクトが無い、つまりロストした。retunして以下を実行されないようにする
			if (EventSystem.current.currentSelectedGameObject == null)
			{
				// Either nothing has been selected yet or the remembered object was destroyed
				// (Unity's null check), so there is nothing to restore.
				if (PreTarget == null)
				{
					return;
				}
				// EnableOnSelect is switched off only around the SetSelectedGameObject call and
				// back on after it; targets without CustomButton are reselected without this step.
				var preButton = PreTarget.GetComponent<CustomButton>();
				if (preButton != null)
				{
					preButton.EnableOnSelect(false);
				}
				DebugLog.Log("*イベントシステムが失われたので保管しました、意図しないタイミングなら要注意*", _logColor);
				//PreTargetを再度シーレクトする
				EventSystem.current.SetSelectedGameObject (PreTarget);
				if (preButton != null)
				{
					preButton.EnableOnSelect(true);
				}
			}
		}
		
		/// <summary>
		/// イベントシステムのチェックを一時停止、解除する。Trueで停止。<br/>
		/// タブクリックなどの処理で一瞬だけフォーカスを失うことがあるのでその場合はPreTargetへの更新を停止するのだ
		/// </summary>
		public void SetInhibit (bool flg)
		{
			Inhibit_flg = flg;
		}
	}
}
