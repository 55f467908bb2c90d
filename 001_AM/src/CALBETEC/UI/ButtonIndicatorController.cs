/*
 * Links on-screen button indicators to input. A controller registers click callbacks on its button
 * and can fire them from code. It redraws its icon whenever its input action or override key
 * changes, using the device layout name held by GameControllerIconsManager. The float variant
 * turns a float callback value into a direction sign.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using DG.Tweening;
using UnityEngine.InputSystem;
using Controller;

namespace CALBETEC.UI
{
    public class ButtonIndicatorController : ButtonIndicatorControllerBase
    {

        //コールバック差し込み
        public void SetCallback(Action callback)
        {
            this._button.RemoveAllAndAddListener(() =>
            {
                callback?.Invoke();
            });

            this._button.onClick.AddListener(() =>
            {
                DebugLog.Log($"Click called {this.gameObject.name}", DebugLog.LogColors.lightblue);
            });
        }

        /// <summary>
        /// Fires the button's click listeners from code, so input handling can run the same
        /// callbacks as a pointer click.
        /// </summary>
        public void Invoke()
        {
            this._button.onClick?.Invoke();
        }


        public void HideIcon()
        {
            this._iconImage.enabled = false;
        }

        public InputActionReference GetAction()
        {
            return this._inputActionRef;
        }

        public ControllerObjectBase.ActionKeyName GetOverRideKey()
        {
            return this._overrideKey;
        }

        public void SetAction(InputActionReference action)
        {
            // The new action is stored first, then the icon is redrawn for the current device
            // layout.
            this._inputActionRef = action;

            UnityEngine.Debug.Log("★" + GameControllerIconsManager.Ins.DeviceLayoutName);
            ChangeIcon(GameControllerIconsManager.Ins.DeviceLayoutName);
        }

        public void SetOverRideKey(ControllerObjectBase.ActionKeyName key)
        {
            UnityEngine.Debug.Log("オーバーライドキー" + key.ToString());
            // The key is stored before the same icon refresh that SetAction performs.
            this._overrideKey = key;

            ChangeIcon(GameControllerIconsManager.Ins.DeviceLayoutName);
        }

    }

    public class ButtonIndicatorFloatValue : ButtonIndicatorValueType<float>
    {
        public void SetIntCallback(Action<int> action)
        {
            SetCallback((float x) =>
            {

                // Any positive value gives 1, while zero and negatives give -1; for example 0.4
                // gives 1 and 0f gives -1.
                int m = (x > 0f) ? 1 : -1;
                action?.Invoke(m);
            });
        }
    }

    public class ButtonIndicatorVectorValue : ButtonIndicatorValueType<Vector2>
    {

    }
}
