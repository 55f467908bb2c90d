using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The party's piece on the dungeon map: drops onto the start room, walks toward the next room
/// (facing its way) and slides back with the rooms as the map scrolls, so it ends in the middle
/// again. Shows the main character's piece image.
/// </summary>
public class DungeonCharaPieceManager : MonoBehaviour
{
    [SerializeField] private GameObject _piece;
    [SerializeField] private float _walkDuration = 0.3f;
    /// <summary>
    /// A walk that waits starts after this delay (for the room's animation).
    /// </summary>
    [SerializeField] private float _walkWait = 0.3f;
    [SerializeField] private float _dropHeight = 200f;
    [SerializeField] private float _dropDuration = 0.3f;

    private Vector3 _homePos;
    private Vector3 _targetPos;
    private Tweener _moveTweener;

    void Awake()
    {
        _homePos = _piece.transform.localPosition;
        _targetPos = _homePos;
    }

    /// <summary>
    /// Hides the piece at its home position.
    /// </summary>
    public void ResetCharaPice()
    {
        _moveTweener?.Kill();
        _targetPos = _homePos;
        _piece.transform.localPosition = _homePos;
        _piece.SetActive(false);
    }

    /// <summary>
    /// The piece falls onto its home position.
    /// </summary>
    public void StartCharaPiece()
    {
        _moveTweener?.Kill();
        _piece.SetActive(true);
        _targetPos = _homePos;
        _piece.transform.localPosition = _homePos + new Vector3(0f, _dropHeight, 0f);
        _moveTweener = _piece.transform.DOLocalMove(_homePos, _dropDuration).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// The piece shows the character's piece image.
    /// </summary>
    public void UpdatePice(CHAR.ECHARAID eCHARAID)
    {
        var chara = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == eCHARAID);
        if (chara != null)
        {
            _piece.GetComponent<Image>().sprite = chara.IMGPIECE;
        }
    }

    /// <summary>
    /// Walks by walk toward the room in direction; rooms to the west and south face left.
    /// </summary>
    public void MovePiece(Vector2 walk, EROOMCONNECT eROOMCONNECT, bool wait = false)
    {
        var scale = _piece.transform.localScale;
        scale.x = (eROOMCONNECT == EROOMCONNECT.W || eROOMCONNECT == EROOMCONNECT.S) ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
        _piece.transform.localScale = scale;

        _targetPos += new Vector3(walk.x, walk.y, 0f);
        _moveTweener?.Kill();
        if (wait)
        {
            StartCoroutine(CoWalk(_walkWait));
            return;
        }
        _moveTweener = _piece.transform.DOLocalMove(_targetPos, _walkDuration);
    }

    private System.Collections.IEnumerator CoWalk(float delay)
    {
        yield return new WaitForSeconds(delay);
        _moveTweener?.Kill();
        _moveTweener = _piece.transform.DOLocalMove(_targetPos, _walkDuration);
    }

    /// <summary>
    /// Moves with the rooms by offset over movespeed seconds.
    /// </summary>
    public void MovePieceRoom(Vector2 offset, float movespeed)
    {
        _targetPos += new Vector3(offset.x, offset.y, 0f);
        _moveTweener?.Kill();
        _moveTweener = _piece.transform.DOLocalMove(_targetPos, movespeed);
    }
}
