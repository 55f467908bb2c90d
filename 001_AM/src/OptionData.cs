/*
 * Serializable player settings, with defaults set by the field initializers.
 */
using UnityEngine;

using LAGUAGE;

[System.Serializable]
public class OptionData
{
    public float SoundVolume = 0.5f;
    public float BgmVolume = 0.5f;
    public float SeVolume = 0.5f;
    public bool Graphic_Cinematic = true;
    public bool Graphic_BG_Scroll = true;
    public ELANGUAGE eLANGUAGE;
    public bool TapVibration;     //ﾀｯﾌﾟUIのﾊﾞｲﾌﾞ演出
    public bool BattleVibration = true;
    public bool BattleFukidasiFlg = true;
    public bool Casual;
	public bool Tips = true;

	public bool graphic_cinematic = true;
	public bool graphic_classic;

	/// <summary>
	/// Range bounds only the inspector slider; code can store any float.
	/// </summary>
	[Range(0f, 1f)]
	public float audioVolume = 0.5f;
	public bool vibration = true;
	public bool BattleCamera = true;
	public IllustType illust = IllustType.New;
    public enum IllustType { Original, New }

    public bool autoCharaSelect = true;
	public int fps = 60;
	public bool vsync = true;

	/// <summary>
	/// Restores only the fields from SoundVolume through Tips, and the fields below them keep their
	/// values. It sets TapVibration to true, unlike its false field default, and sets the language
	/// to JP.
	/// </summary>
	public void Init()
	{
		SoundVolume = 0.5f;
		BgmVolume = 0.5f;
		SeVolume = 0.5f;
		Graphic_Cinematic = true;
		Graphic_BG_Scroll = true;
		eLANGUAGE = ELANGUAGE.JP;
		TapVibration = true;
		BattleVibration = true;
		BattleFukidasiFlg = true;
		Casual = false;
		Tips = true;


	}
}
