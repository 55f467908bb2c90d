/*
 * Shows battle system messages in two ways: SetSystemMessage writes into a fixed text field, while
 * SetSystemMessagePop spawns a floating DamageNumber and plays a sound effect. GetTextFont maps
 * the message type to a color and font size from the system master, which Awake caches from
 * GameManager. Pops are throttled by the poplimit flag, which LimitWait restores after the given
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DamageNumbersPro;
using DG.Tweening;
using Sirenix.OdinInspector;
using TMPro;
using COMDATA;
using UnityEngine.Events;

public class BDUISystemMessage : SingletonMonoBehaviour<BDUISystemMessage>
{
    [SerializeField] private GameObject _textSystemMessage = null;
    private TextMeshProUGUI _textSystemMessageGUI;
    SYS.SystemVariableMaster _systemVariableMaster = null;
    SYS.BDUISystemMessageVariable _masterVariable;
    void Awake()
    {
        _systemVariableMaster = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster;
        _masterVariable = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBDUI.BDUISystemMessage;
        _textSystemMessageGUI = _textSystemMessage.GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// While false, pop requests are dropped, not queued. Example: with the default wait of 2, a
    /// second call one second after the first shows nothing.
    /// </summary>
    bool poplimit = true;
    public DamageNumber TextPrefab = null;
    public void SetCleanMessage()
    {
        _textSystemMessageGUI.text = "";
    }
    public void SetSystemMessage(string msg,ETEXTTYPE eTEXTTYPE)
    {
        Color fontcolor = Color.black;
        float fontFontSize = 0;
        // Each call resets the field to the master's position before applying the type's color and
        // size.
        _textSystemMessage.transform.localPosition = _masterVariable.MessagePos;
        GetTextFont(eTEXTTYPE, ref fontcolor, ref fontFontSize);
        _textSystemMessageGUI.color = fontcolor;
        _textSystemMessageGUI.fontSize = fontFontSize;
        _textSystemMessageGUI.text = msg;
    }

    public void SetSystemMessagePop(string msg, ETEXTTYPE eTEXTTYPE,float wait = 2f, Vector3? adjustpos = null)
    {
        Color fontcolor = Color.black;
        float fontFontSize = 0;
        if(poplimit)
        {
            poplimit = false;
            _textSystemMessage.transform.localPosition = _masterVariable.MessagePos;
            GetTextFont(eTEXTTYPE, ref fontcolor, ref fontFontSize);
            TextPrefab.SetColor(fontcolor);
            // The position is the message field's world position plus WarnMessageOffsetPos, with z
            // at 0, then shifted by adjustpos when one is given.
            var pos = new Vector3(_textSystemMessage.transform.position.x + _masterVariable.WarnMessageOffsetPos.x, _textSystemMessage.transform.position.y + _masterVariable.WarnMessageOffsetPos.y);
            
            if (adjustpos != null)
            {
                pos = pos + adjustpos.Value;
            }
            TextPrefab.SetFontMaterial(SingletonMonoBehaviour<CALBETEC.FontManager>.Ins.currentMainFont);
            TextPrefab.Spawn(pos, msg);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.MAGIC_CANCEL);
            StartCoroutine(LimitWait(wait));
        }

    }
    IEnumerator LimitWait(float wait)
    {
        yield return new WaitForSeconds(wait);
        poplimit = true;
    }
    


    /// <summary>
    /// Types other than NOMAL and WARNING leave the caller's values unchanged; both callers
    /// initialize them to black and size 0.
    /// </summary>
    void GetTextFont(ETEXTTYPE tEXTTYPE,ref Color color,ref float size)
    {
        switch (tEXTTYPE)
        {
            case ETEXTTYPE.NOMAL:
                color = _systemVariableMaster.SystemColor.SystemColorTextDefult;
                size = _masterVariable.textSizeNomal;
                break;
            case ETEXTTYPE.WARNING:
                color = _systemVariableMaster.SystemColor.SystemColoerWarning;
                size = _masterVariable.textSizeWarning;
                break;

        }
    }

}
