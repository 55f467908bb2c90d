/*
 * Loads the icon sets for four gamepad families and the keyboard from Addressables in parallel,
 * then sets the active device to Keyboard. Each frame, Start finds the first triggered action in
 * the input asset, records its control path and signals a tutorial input reset. A second pipeline
 * works out the device layout from that path and publishes it through onChangeIcon. The Get...Icon
 * methods read the loaded sets, which are assigned only as each load completes.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

using Controller;

using Cysharp.Threading.Tasks;

using UniRx;
using UniRx.Triggers;

using UnityEngine;

using InputAction = UnityEngine.InputSystem.InputAction;
using UnityEngine.InputSystem;
using UnityEngine.AddressableAssets;

public class GameControllerIconsManager : SingletonMonoBehaviour<GameControllerIconsManager>
{
    /// <summary>
    /// Layout names as they appear in control paths. Keyboard, Mouse and Touchscreen are the names
    /// the detection in Start checks.
    /// </summary>
    public static readonly string dualShockGamepadName = "DualShockGamepad";
    public static readonly string dualSenceGamepadName = "DualSenseGamepad";
    public static readonly string gamepadName = "Gamepad";
    public static readonly string nPad = "NPad";
    public static readonly string switchProConName = "SwitchProControllerHID";
    public static readonly string keyboardName = "Keyboard";
    public static readonly string mouse = "Mouse";
    public static readonly string touchScreen = "Touchscreen";

    public string GetDevice() => DeviceLayoutName;

    public string DeviceLayoutName { get; private set; } = string.Empty;

    [SerializeField] private bool _enableIconChange = true;

    private Subject<string> _onChangeIcon = new Subject<string>();

	public ISubject<string> onChangeIcon => _onChangeIcon;

	public bool enableIconChange => _enableIconChange;

    private Subject<bool> _onTutorialInputReset = new Subject<bool>();

	public ISubject<bool> onTutorialInputReset => _onTutorialInputReset;

	[SerializeField] InputActionAsset _inputActionAsset;


	static readonly string[] DirectionKeyNames = { "down", "up", "left", "right" };

	GamePadObject xbox;
	GamePadObject ps4;
	GamePadObject ps5;
	GamePadObject nSwitch;
    KeyboardObject keyboard;

	public async UniTask Load()
	{
        Debug.Log("UniTask Load()");
        // All five loads run at once; DeviceLayoutName is set only after every one has finished.
        await UniTask.WhenAll(LoadPs4IconsAsync(), LoadPs5IconsAsync(), LoadSwitchIconsAsync(), LoadXboxIconsAsync(), LoadKeyboardIconsAsync());
        Debug.Log("11");
        DeviceLayoutName = keyboardName;
        Debug.Log("12");
	}

	private async UniTask LoadPs4IconsAsync()
	{
        Debug.Log("Icons_PS4");

        GamePadObject _gp = await Addressables.LoadAssetAsync<GamePadObject>("Icons_PS4").ToUniTask();
        ps4 = _gp;

    }	

	private async UniTask LoadPs5IconsAsync()
	{
        Debug.Log("Icons_PS5");
        GamePadObject _gp = await Addressables.LoadAssetAsync<GamePadObject>("Icons_PS5").ToUniTask();
        ps5 = _gp;

    }	

	private async UniTask LoadSwitchIconsAsync()
	{
        Debug.Log("Icons_Switch");
        GamePadObject _gp = await Addressables.LoadAssetAsync<GamePadObject>("Icons_Switch").ToUniTask();
        nSwitch = _gp;

    }	

	private async UniTask LoadXboxIconsAsync()
	{
        Debug.Log("Icons_Xbox");
        GamePadObject _gp = await Addressables.LoadAssetAsync<GamePadObject>("Icons_Xbox").ToUniTask();
        xbox = _gp;

    }	

	private async UniTask LoadKeyboardIconsAsync()
	{
        Debug.Log("Icons_Keyboard");

        KeyboardObject _gp = await Addressables.LoadAssetAsync<KeyboardObject>("Icons_Keyboard").ToUniTask();
        keyboard = _gp;

    }	

	// The icon sets start loading as the scene wakes, before any prompt asks for an icon.
	private void Awake() => Load().Forget();

	private void Start()
	{
		var regex = new Regex(@"\d");

		// The reactive property emits only when its value changes, so pressing the same control
		// again does not rerun the device check.
		var path = new StringReactiveProperty();

		// Actions are searched in map and action order, so when two trigger in one frame only the
		// first is reported. The tutorial reset fires on each frame in which an action triggers.
		this.UpdateAsObservable()
			.Select(_ => _inputActionAsset.actionMaps
				.SelectMany(x => x.actions)
				.FirstOrDefault(x => x.triggered))
			.Where(x => x != null)
			.Subscribe(x =>
			{
				path.Value = x.activeControl?.path;
                _onTutorialInputReset.OnNext(true);
			});

		path.Where(x => !string.IsNullOrEmpty(x))
			.Where(x =>
			{
				// Control paths begin with '/', so "/Gamepad2/buttonSouth" splits into "",
				// "Gamepad2" and "buttonSouth", and index 1 is the device.
				var tmp = x.Split('/');

				if (!tmp.Any()) return false;

				var cnt = 0;

				// Counts the trailing digits of the device name so numbered devices collapse:
				// "Gamepad2" has one, leaving "Gamepad".
				for (var i = tmp[1].Length - 1; i >= 0; i--)
				{
					if (!regex.IsMatch(tmp[1].Substring(i, 1))) break;

					cnt += 1;
				}

				if (cnt > 0 && tmp[1].Length >= cnt) tmp[1] = tmp[1].Remove(tmp[1].Length - cnt);

				// Mouse input selects the keyboard icons, and touchscreen input leaves the device
				// unchanged.
				if (DeviceLayoutName != tmp[1] && tmp[1] != touchScreen)
				{
					if (tmp[1] == mouse)
						DeviceLayoutName = keyboardName;
					else DeviceLayoutName = tmp[1];
				}

				// Every new non-empty path passes, so onChangeIcon fires even when the device
				// stayed the same.
				return true;
			})
			.Subscribe(_ =>
			{
				_onChangeIcon.OnNext(DeviceLayoutName);
			});
	}


    public Sprite GetXboxICon(string path)
    {
        return xbox.GetSprite(path);
    }

    public Sprite GetPS4ICon(string path)
    {
        return ps4.GetSprite(path);
    }

    public Sprite GetPS5ICon(string path)
    {
        return ps5.GetSprite(path);
    }

    public Sprite GetSwitchIcon(string path)
    {
        return nSwitch.GetSprite(path);
    }

    public Sprite GetKeyboardIcon(string path)
    {
        return keyboard.GetSprite(path);
    }

    /// <summary>
    /// If the last segment is a direction name, the last two segments are kept, so
    /// "&lt;Gamepad&gt;/dpad/up" gives "dpad/up". Otherwise only the last is kept, so
    /// "&lt;Keyboard&gt;/space" gives "space".
    /// </summary>
    public static string ConvertDirectionKeyPath(string path)
    {
        var tmp = path.Split('/');

        foreach (var str in DirectionKeyNames)
            if (tmp.LastOrDefault()!.Equals(str, StringComparison.OrdinalIgnoreCase))
                return string.Join("/", tmp.Skip(tmp.Length - 2));

        return tmp.LastOrDefault();
    }

    /// <summary>
    /// Sets the device from outside the input detection and notifies subscribers even if the name
    /// is unchanged.
    /// </summary>
    public void InvokeOnChangeIcon(string deviceLayoutName)
    {
        DeviceLayoutName = deviceLayoutName;
        _onChangeIcon.OnNext(deviceLayoutName);
    }
}
