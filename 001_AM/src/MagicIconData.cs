/*
 * Component with no logic that holds selection and level-up effect objects, icon frame sprite
 * lists for six named tiers, icon bases and reload sprites.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagicIconData : MonoBehaviour
{

	public GameObject FxSelectCommand;
    public GameObject FxSelectedCommand;
    public GameObject FxSLvUp;
    public GameObject FxDungeonSelected;
	public List<Sprite> SpriteFramesSilver;
	public List<Sprite> SpriteFramesGold;
	public List<Sprite> SpriteFramesPlatinum;
	public List<Sprite> SpriteFramesVermillion;
	public List<Sprite> SpriteFramesLegend;
	public List<Sprite> SpriteFramesEpic;
	public List<Sprite> SpriteIconBase;
    public Sprite SpriteIconReloadBase;
    public Sprite SpriteIconReload;
}
