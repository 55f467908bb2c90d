/*
 * Keeps a UI element's font and localized text in step with the current language, refreshing on
 * Awake and every frame. Each refresh records the language, swaps in the manager's main font for
 * Dynamic mode on a TextMeshProUGUI, then writes the localized string when a catalog and key are
 * set.
 */
using System;
using CALBETEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LocalizationEvent : MonoBehaviour
{
    [SerializeField] string key = string.Empty;
    [Serializable]
    enum UseFontType
    {
        Static,
        Dynamic
    }
    [SerializeField] UseFontType _useFontType = UseFontType.Dynamic;

    [SerializeField] LocalizationKeyCatalog keyCatalog;

    COMDATA.ELANG nowLang;

    void Awake()
    {
        RefreshLocalization();
    }

    /// <summary>
    /// Refreshing each frame picks up a language or font change without any notification.
    /// </summary>
    void Update()
    {
        RefreshLocalization();
    }

    void RefreshLocalization()
    {
        if (SingletonMonoBehaviour<LocalizationManager>.Ins.CurrentLang != nowLang)
        {
            var dummy = SingletonMonoBehaviour<LocalizationManager>.Ins.Initialized;
        }
        nowLang = SingletonMonoBehaviour<LocalizationManager>.Ins.CurrentLang;

        TextMeshProUGUI thisText;
        if (_useFontType == UseFontType.Dynamic && TryGetComponent(out thisText))
        {
            thisText.font = SingletonMonoBehaviour<FontManager>.Ins.currentMainFont;
        }

        // Without a catalog or key only the font is updated; the text stays as authored.
        if (keyCatalog == LocalizationKeyCatalog.None)
            return;

        if (string.IsNullOrEmpty(key))
            return;

        var tm = this.gameObject.GetComponent<TextMeshProUGUI>();

        if (tm != null)
        {
            tm.text = SingletonMonoBehaviour<LocalizationManager>.Ins.GetLocalization(keyCatalog, key);
        }
        else if (this.gameObject.GetComponent<Image>() != null)
        {
            var sprite = SingletonMonoBehaviour<LocalizationManager>.Ins.GetLocalization(keyCatalog, key).Split(',');
        }
    }
}
