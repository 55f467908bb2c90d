/*
 * Drives gamepad rumble: a named preset from VibrationSetting, or a raw power and duration, starts
 * the motors, waits in unscaled time and then stops them. Only one timed vibration is current; a
 * new call cancels the previous wait, and the caller's token or destruction of this component also
 * ends it. Nothing happens when the vibration option is off, the device name contains Keyboard, no
 * gamepad is connected, or the component is disabled.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using CALBETEC;
using UnityEngine;
using UnityEngine.InputSystem;
using UniRx.Triggers;

namespace Common
{
	public class VibrationManager : SingletonMonoBehaviour<VibrationManager>
	{
		[SerializeField] VibrationSetting _setting;

		CancellationTokenSource _playingCancellation;

		private CancellationToken onCancelDestroyThis => this.OnDestroyAsObservable().ToUniTask().ToCancellationToken();

		private bool isEnableVibration => Gamepad.current != null && enabled;

		private void Start()
		{
		}

		public void SetEnableVibration(bool enable) => enabled = enable;

		public UniTask StartVibration(string key, CancellationToken ct = default)
		{
			Debug.Log("-StartVibration");
			DebugLog.Log("[VibrationManager.StartVibration] key: " + key, DebugLog.LogColors.violet);
			var setting = _setting.GetSetting(key);
			return StartVibration(setting.power, setting.duration, ct);
		}

		public async UniTask StartVibration(float power, float duration, CancellationToken ct = default)
		{
			if (!SystemSaveDataManager.Ins.optionData.vibration)
			{
				return;
			}

			if (GameControllerIconsManager.Ins.GetDevice()
				    .Contains("Keyboard", StringComparison.OrdinalIgnoreCase))
			{
				return;
			}

			if (!isEnableVibration)
			{
				return;
			}

			// The finally block stops the motors only if this call is still the current one, so
			// when call B replaces call A, A's cancelled wait does not switch off B's rumble.
			_playingCancellation?.Cancel();
			var cancellation =
				CancellationTokenSource.CreateLinkedTokenSource(new[] { ct, this.onCancelDestroyThis });
			_playingCancellation = cancellation;

			StartVibration(power);
			try
			{
				await UniTask.Delay(TimeSpan.FromSeconds(duration), ignoreTimeScale: true, cancellationToken: cancellation.Token);
			}
			finally
			{
				if (_playingCancellation == cancellation)
				{
					StopVibration();
					_playingCancellation = null;
				}
			}
		}

		public void StartVibration(float power)
		{
			if (!isEnableVibration)
			{
				return;
			}

			if (Gamepad.current.name.Contains(GameControllerIconsManager.dualSenceGamepadName))
			{
				// DualSense pads get a fifth of the requested power, e.g. 0.5 becomes 0.1.
				power *= 0.2f;
			}

			Gamepad.current.SetMotorSpeeds(power, power);
		}

		public void StopVibration() => StartVibration(0);
	}
}
