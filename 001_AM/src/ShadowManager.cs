/*
 * Draws a shadow under a battle character, or under a plain object, and keeps it lined up each
 * frame. Awake hides the sprite. Init sizes the shadow once, from its own fields for objects or
 * from BChara's RectTransform and BattleActionManager data for characters. Update then places it
 * under BChara, hides it for dead enemies and turns the renderer back on in every other case.
 * BChara must be assigned before Init runs for a character shadow, because Init reads it without a
 * null check.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using AM;

/// <summary>
/// For objects, only the size set in Init matters; Update only re-enables the renderer.
/// </summary>
public class ShadowManager : MonoBehaviour
{
    /// <summary>
    /// 円画像
    /// </summary>
    [SerializeField] GameObject _imgeBackGround;
    
    /// <summary>
    /// キャラ情報
    /// </summary>
    public GameObject BChara;

    /// <summary>
    /// オブジェクト影用フラグ
    /// </summary>
    private Boolean _objFlg;

    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
    {
        // 非表示
        GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="r">列追加フラグ</param>
    public void Init(Boolean r = false, Boolean objflg = false, float sizeX = 100.0f, float sizey = 25.0f)
    {
        // Update reads this flag on every frame, so it picks object or character mode for the
        // whole life of the shadow.
        _objFlg = objflg;
        
        // オブジェクト用影
        if (_objFlg)
        {
            // The Z scale is set to 0, and the defaults give a 100 by 25 scale.
            this.GetComponent<RectTransform>().localScale = new Vector3(sizeX, sizey, 0);
        }
        else
        {
            // キャラクター情報
            var battleCharCommand = BChara.GetComponent<BattleActionManager>().charaData;

            // 敵か味方かでパラメータ変更
            if (battleCharCommand.eCHARATYPE == COMDATA.ECHARATYPE.ENEMY)
            {
                // The height factors multiply the shadow's current sizeDelta.y, so calling Init a
                // second time compounds them. For example, a height of 40 becomes 24, then 14.4.
                switch (BChara.GetComponent<BattleActionManager>().charaData.enemyData.eSIZE)
                {
                    case ENEMY.ESIZE.M:
                    case ENEMY.ESIZE.L:
                    case ENEMY.ESIZE.LL:
                    case ENEMY.ESIZE.XL:
                    case ENEMY.ESIZE.LAV:
                    case ENEMY.ESIZE.XLL:
                        // For size M with a character width of 200, ShadowWinth 1.5 and a shadow
                        // height of 40, this gives sizeDelta (300, 24).
                        this.GetComponent<RectTransform>().sizeDelta = new Vector3(BChara.GetComponent<RectTransform>().sizeDelta.x * BChara.GetComponent<BattleActionManager>().charaData.enemyData.ShadowWinth, this.GetComponent<RectTransform>().sizeDelta.y * 0.6f);
                        break;
                    case ENEMY.ESIZE.OBJ:
                        this.GetComponent<RectTransform>().sizeDelta = new Vector3(BChara.GetComponent<RectTransform>().sizeDelta.x * BChara.GetComponent<BattleActionManager>().charaData.enemyData.ShadowWinth, this.GetComponent<RectTransform>().sizeDelta.y * 1.6f);
                        break;
                    // SS leaves sizeDelta as it is, but the scale below still applies.
                    case ENEMY.ESIZE.SS:
                        
                        break;
                    default:
                        // The default case adds a fixed 20 to the width and halves the height.
                        // With a width of 200 and ShadowWinth 1, this gives (220, 20) from a
                        // height of 40.
                        this.GetComponent<RectTransform>().sizeDelta = new Vector3(BChara.GetComponent<RectTransform>().sizeDelta.x * BChara.GetComponent<BattleActionManager>().charaData.enemyData.ShadowWinth + 20, this.GetComponent<RectTransform>().sizeDelta.y * 0.5f);
                        break;
                }

                // ShadowWinth is applied again through the X scale, so in the size M example the
                // 300 wide rect appears 450 wide.
                this.GetComponent<RectTransform>().localScale = new Vector3(BChara.GetComponent<BattleActionManager>().charaData.enemyData.ShadowWinth, 1, 0);
            }
            else
            {
                // Players copy the character's width and keep their own height, with no extra
                // factor.
                this.GetComponent<RectTransform>().sizeDelta = new Vector3(BChara.GetComponent<RectTransform>().sizeDelta.x, this.GetComponent<RectTransform>().sizeDelta.y);
                this.GetComponent<RectTransform>().localScale = _playerShadowScale;
            }
        }
    }
    
    /// <summary>
    /// キャラの状態に応じて変更
    /// </summary>
    private void Update()
    {
        // Object shadows skip all tracking and only reach the re-enable step below.
        if (!_objFlg)
        {
            if (BChara == null)
            {
                // Returning here leaves the renderer in its Awake state, so the shadow stays
                // hidden while no character is linked.
                return;
            }
            
            // 影の位置を確認
            if (BChara.GetComponent<BattleActionManager>().charaData.eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
            {
                // While an action or a dodge runs, the Y base is BattleActionManager.cY and not
                // the character's current Y.
                if (BChara.GetComponent<BattleActionManager>().ActionFlg ||
                    BChara.GetComponent<BattleActionManager>().ActionFlg_DODGE)
                {
                    // Y is the base minus half the character's height plus the offset. With a base
                    // of 100, a height of 160 and an offset of 20, it is 100 - 80 + 20 = 40.
                    this.GetComponent<Transform>().localPosition =
                        new Vector3(BChara.GetComponent<RectTransform>().localPosition.x +
                                    _playerShadowPosOffset.x,
                            BChara.GetComponent<BattleActionManager>().cY -
                            BChara.GetComponent<RectTransform>().sizeDelta.y / 2 +
                            _playerShadowPosOffset.y,
                            _playerShadowPosOffset.z);
                }
                else
                {
                    this.GetComponent<Transform>().localPosition =
                        new Vector3(BChara.GetComponent<RectTransform>().localPosition.x +
                                    _playerShadowPosOffset.x,
                            BChara.GetComponent<RectTransform>().localPosition.y -
                            BChara.GetComponent<RectTransform>().sizeDelta.y / 2 +
                            _playerShadowPosOffset.y,
                            _playerShadowPosOffset.z);
                }
            }
            else
            {
                // Enemies use the same cY switch, but only on ActionFlg.
                if (BChara.GetComponent<BattleActionManager>().ActionFlg)
                {
                    // The height is divided by ShadowWinth here, not halved, so ShadowWinth must
                    // be non-zero. With a height of 160, ShadowWinth 2, a base of 100 and
                    // ShadowAdjust.y 10, Y is 100 - 80 + 10 = 30.
                    this.GetComponent<Transform>().localPosition =
                        new Vector3(BChara.GetComponent<RectTransform>().localPosition.x +
                                    BChara.GetComponent<BattleActionManager>().charaData.enemyData.ShadowAdjust.x,
                            BChara.GetComponent<BattleActionManager>().cY -
                            BChara.GetComponent<RectTransform>().sizeDelta.y /
                            BChara.GetComponent<BattleActionManager>().charaData.enemyData.ShadowWinth +
                            BChara.GetComponent<BattleActionManager>().charaData.enemyData.ShadowAdjust.y, 0);
                }
                else
                {
                    this.GetComponent<Transform>().localPosition =
                        new Vector3(BChara.GetComponent<RectTransform>().localPosition.x +
                                    BChara.GetComponent<BattleActionManager>().charaData.enemyData.ShadowAdjust.x,
                            BChara.GetComponent<RectTransform>().localPosition.y -
                            BChara.GetComponent<RectTransform>().sizeDelta.y /
                            BChara.GetComponent<BattleActionManager>().charaData.enemyData.ShadowWinth +
                            BChara.GetComponent<BattleActionManager>().charaData.enemyData.ShadowAdjust.y, 0);
                }
            }
             
            // A dead enemy is hidden and the method returns before the re-enable step, so it stays
            // hidden on every frame while DeathFlg holds.
            if (BChara.GetComponent<BattleActionManager>().charaData.DeathFlg && BChara.GetComponent<BattleActionManager>().charaData.eCHARATYPE == COMDATA.ECHARATYPE.ENEMY)
            {
                // 非表示
                GetComponent<SpriteRenderer>().enabled = false;
                return;
            } else if(
                BChara.GetComponent<BattleActionManager>().charaData.DeathFlg && 
                BChara.GetComponent<BattleActionManager>().charaData.eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
            { 
                // The two-argument Vector3 keeps X and Y but sets Z to 0, which drops the player
                // offset's Z. The method then falls through, so the shadow stays visible.
                this.GetComponent<Transform>().localPosition = 
                    new Vector3(this.GetComponent<Transform>().localPosition.x, 
                        this.GetComponent<Transform>().localPosition.y);
            }
        }
        
        // This runs for objects and for every character that is neither missing nor a dead enemy,
        // so the first Update after Awake shows the shadow.
        if (GetComponent<SpriteRenderer>().enabled == false)
        {
            // 表示
            GetComponent<SpriteRenderer>().enabled = true;
            
        }
    }
    
    /// <summary>
    /// These two fields are used only for player shadows: the scale in Init and the position offset
    /// in Update. The offset lifts the shadow 20 units above the character's bottom edge.
    /// </summary>
    private Vector3 _playerShadowScale = new Vector3(1.0f, 1.0f, 1.0f);
    private Vector3 _playerShadowPosOffset = new Vector3(0, 20.0f, 0);
}
