using COMDATA;
using UnityEngine;

/// <summary>
/// The on-screen option button. It is shown on the screens that the system variables list
/// (OptionButtonPrm.SHOWOPTIONs) and hidden on the others;
/// hiding goes through its CanvasGroup so the object stays active.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class OptionButtonManager : SingletonMonoBehaviour<OptionButtonManager>
{
    private CanvasGroup _canvasGroup;

    private void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Hides the button until a screen shows it again.
    /// </summary>
    public void Initialize()
    {
        ForceSwitchOptionButton(false);
    }

    /// <summary>
    /// Shows or hides the button for the screen now on top.
    /// </summary>
    public void SwitchOptionButton(ESCREEN screen)
    {
        ForceSwitchOptionButton(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.OptionButtonPrm.SHOWOPTIONs.Contains(screen));
    }

    /// <summary>
    /// Shows or hides the button whatever the screen.
    /// </summary>
    public void ForceSwitchOptionButton(bool flg)
    {
        _canvasGroup.alpha = flg ? 1f : 0f;
        _canvasGroup.interactable = flg;
        _canvasGroup.blocksRaycasts = flg;
    }
}
