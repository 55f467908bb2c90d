using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Moves and zooms the main camera for battles, cut scenes, the dungeon and the guild. The camera
/// frames its targets (a group, one character, the pan targets or the reset target) and tweens its
/// position and orthographic size there; the base view is MainCameraPrm's position offset with
/// the size of the current screen. Zoom limits and offsets come from MainCameraPrm's
/// BattleZoomVariable.
/// </summary>
public class BattleCameraManager : SingletonMonoBehaviour<BattleCameraManager>
{
    /// <summary>
    /// The screen's width over its height, for framing targets side by side.
    /// </summary>
    private const float Aspect = 16f / 9f;

    private GameObject _resetCameraObject;
    private GameObject _panCameraTargetR;
    private GameObject _panCameraTargetL;

    private readonly List<GameObject> _targets = new List<GameObject>();
    private Tweener _moveTweener;
    private Tweener _sizeTweener;
    private Vector3 _goalPosition;
    private float _goalSize;
    private float _baseSize;

    /// <summary>
    /// The largest zoom-in and the upward offset of a group, set by the size of the enemy
    /// (ResetZoomRate).
    /// </summary>
    private float? _maxZoomInAmount;
    private float? _offsetY;

    private SYS.MainCameraVariable CameraPrm => SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.MainCameraPrm;
    private SYS.BattleZoomVariable ZoomPrm => CameraPrm.BattleZoomVariable;
    private GameObject CameraObject => SingletonMonoBehaviour<GameManager>.Ins.mainCameraObject;
    private Camera MainCamera => CameraObject.GetComponent<Camera>();

    /// <summary>
    /// The objects of the screen that the pan and reset targets follow.
    /// </summary>
    public void InitFocasCameraObject(GameObject resetCameraObject, GameObject panCameraTargetR, GameObject panCameraTargetL)
    {
        _resetCameraObject = resetCameraObject;
        _panCameraTargetR = panCameraTargetR;
        _panCameraTargetL = panCameraTargetL;
    }

    /// <summary>
    /// Takes the base size of the current screen (battle, dungeon, or the default) and the
    /// default zoom limits, and forgets every target.
    /// </summary>
    public void CameraInit()
    {
        KillTweens();
        _targets.Clear();
        _baseSize = ScreenSize();
        _maxZoomInAmount = ZoomPrm.MaxZoomInAmount;
        _offsetY = ZoomPrm.BattleCameraOffsetY;
        _goalPosition = CameraObject.transform.position;
        _goalSize = MainCamera.orthographicSize;
    }

    /// <summary>
    /// Drops every target and returns to the base view.
    /// </summary>
    public void ReSetCamera()
    {
        _targets.Clear();
        MoveTo(BasePosition(), BaseSize(), ZoomPrm.DefaultZoomOutSmoothness, Ease.Linear);
    }

    /// <summary>
    /// Frames the targets together, within the zoom limits.
    /// </summary>
    public void AddZoomCameraTarget(List<GameObject> targets)
    {
        _targets.Clear();
        _targets.AddRange(targets);
        FrameTargets(ZoomPrm.DefaultZoomOutBorder, _maxZoomInAmount ?? ZoomPrm.MaxZoomInAmount, ZoomPrm.MaxZoomOutAmount,
            ZoomPrm.BattleCameraOffsetX, _offsetY ?? ZoomPrm.BattleCameraOffsetY, ZoomPrm.ZoomInSmoothness);
    }

    /// <summary>
    /// Frames one object. With camera data, the view is sized by its ZoomRate (a percentage of
    /// zoom-in: 100 halves the size) and moved by its offsets, as fractions of the new size;
    /// without, the camera zooms in as far as allowed for one target.
    /// </summary>
    public void AddZoomCameraTargetOne(GameObject target, CUT.ProCameraData proCameraData = null)
    {
        _targets.Clear();
        _targets.Add(target);
        var position = target.transform.position;
        if (proCameraData == null)
        {
            float size = BaseSize() / ZoomPrm.MaxZoomInAmountOne;
            MoveTo(new Vector3(position.x, position.y, CameraPrm.CameraPosOffset.z), size, ZoomPrm.ZoomInSmoothnessOne, Ease.Linear);
            return;
        }
        float zoomSize = BaseSize() * 100f / (100f + proCameraData.ZoomRate);
        var goal = new Vector3(position.x + proCameraData.ZoomOffsetX * zoomSize,
                               position.y + proCameraData.ZoomOffsetY * zoomSize,
                               CameraPrm.CameraPosOffset.z);
        MoveTo(goal, zoomSize, proCameraData.ZoomDuration, proCameraData.ZoomEase);
    }

    /// <summary>
    /// Pan mode: frames both pan targets, with the pan limits.
    /// </summary>
    public void AddPanCameraTarget()
    {
        _targets.Clear();
        _targets.Add(_panCameraTargetR);
        _targets.Add(_panCameraTargetL);
        FrameTargets(ZoomPrm.ZoomOutBorderPan, ZoomPrm.MaxZoomInAmountPan, ZoomPrm.MaxZoomOutAmountPan,
            0f, 0f, ZoomPrm.ZoomInSmoothnessPan);
    }

    /// <summary>
    /// Heads for the reset target at the base size (the way back from pan mode).
    /// </summary>
    public void AddResetCameraTarget()
    {
        _targets.Clear();
        var goal = BasePosition();
        if (_resetCameraObject != null)
        {
            _targets.Add(_resetCameraObject);
            var position = _resetCameraObject.transform.position;
            goal = new Vector3(position.x, position.y, goal.z);
        }
        MoveTo(goal, BaseSize(), ZoomPrm.ZoomOutSmoothnessPan, Ease.Linear);
    }

    /// <summary>
    /// Shifts the base view sideways toward the stage position of the acting character, by the
    /// distance between the two stage positions times BattleCameraOffsetX.
    /// </summary>
    public void MoveCameraPos(COMDATA.EPOS fromPos, COMDATA.EPOS toPos)
    {
        _targets.Clear();
        float shiftX = (PositionManager.GetPOS(toPos).x - PositionManager.GetPOS(fromPos).x) * ZoomPrm.BattleCameraOffsetX;
        MoveTo(BasePosition() + new Vector3(shiftX, 0f, 0f), BaseSize(), ZoomPrm.DefaultZoomInSmoothness, Ease.Linear);
    }

    /// <summary>
    /// PAN_ZOOM: to POS (x and y) at SIZE, over DURATION with EASE.
    /// </summary>
    public void CameraManualControl(CUT.CameraControl cameraControl)
    {
        _targets.Clear();
        MoveTo(new Vector3(cameraControl.POS.x, cameraControl.POS.y, CameraPrm.CameraPosOffset.z),
            cameraControl.SIZE, cameraControl.DURATION, cameraControl.EASE);
    }

    /// <summary>
    /// Back to posOffset at size (by default the base view) over duration.
    /// </summary>
    public void CameraReset(float duration, float size = -1f, Vector3? posOffset = null)
    {
        _targets.Clear();
        if (size >= 0f)
        {
            _baseSize = size;
        }
        MoveTo(posOffset ?? CameraPrm.CameraPosOffset, BaseSize(), duration, Ease.Linear);
    }

    /// <summary>
    /// Back to the base view at once.
    /// </summary>
    public void CameraResetforce()
    {
        _targets.Clear();
        KillTweens();
        _goalPosition = CameraPrm.CameraPosOffset;
        _goalSize = BaseSize();
        CameraObject.transform.position = _goalPosition;
        MainCamera.orthographicSize = _goalSize;
    }

    /// <summary>
    /// Ends the running move at once, where it was heading.
    /// </summary>
    public void CameraSkip()
    {
        KillTweens();
        CameraObject.transform.position = _goalPosition;
        MainCamera.orthographicSize = _goalSize;
    }

    /// <summary>
    /// Back from the character select to the guild view.
    /// </summary>
    public void BackGuild()
    {
        _targets.Clear();
        _baseSize = CameraPrm.GuildCameraSize;
        MoveTo(CameraPrm.CameraPosOffset, _baseSize, ZoomPrm.DefaultZoomOutSmoothness, Ease.Linear);
    }

    /// <summary>
    /// A larger enemy allows less zoom-in and lifts the view: the limits and offsets of its size.
    /// </summary>
    public void ResetZoomRate(ENEMY.ESIZE eSIZE)
    {
        switch (eSIZE)
        {
            case ENEMY.ESIZE.S:
                _maxZoomInAmount = ZoomPrm.MaxZoomInAmount;
                _offsetY = ZoomPrm.BattleCameraOffsetY_S;
                break;
            case ENEMY.ESIZE.M:
                _maxZoomInAmount = ZoomPrm.MaxZoomInAmount;
                _offsetY = ZoomPrm.BattleCameraOffsetY_M;
                break;
            case ENEMY.ESIZE.L:
                _maxZoomInAmount = ZoomPrm.MaxZoomInAmount_L;
                _offsetY = ZoomPrm.BattleCameraOffsetY_L;
                break;
            case ENEMY.ESIZE.LL:
                _maxZoomInAmount = ZoomPrm.MaxZoomInAmount_LL;
                _offsetY = ZoomPrm.BattleCameraOffsetY_LL;
                break;
            case ENEMY.ESIZE.XLL:
                _maxZoomInAmount = ZoomPrm.MaxZoomInAmount_XLL;
                _offsetY = ZoomPrm.BattleCameraOffsetY_XLL;
                break;
            case ENEMY.ESIZE.LAV:
                _maxZoomInAmount = ZoomPrm.MaxZoomInAmount_LAV;
                _offsetY = ZoomPrm.BattleCameraOffsetY_LAV;
                break;
            default:
                _maxZoomInAmount = ZoomPrm.MaxZoomInAmount;
                _offsetY = ZoomPrm.BattleCameraOffsetY;
                break;
        }
    }

    /// <summary>
    /// The camera follows no target any more and stays where the caller moves it.
    /// </summary>
    public void DisabledProCamera2D()
    {
        KillTweens();
        _targets.Clear();
        CameraObject.GetComponent<ProCamera2D>().enabled = false;
    }

    public void DisabledCameraZoomToFitTargets()
    {
        CameraObject.GetComponent<ProCamera2DZoomToFitTargets>().enabled = false;
    }

    public Vector3 GetCameraLocalPosition()
    {
        return CameraObject.transform.localPosition;
    }

    public void SetCameraLocalPosition(Vector3 position)
    {
        KillTweens();
        CameraObject.transform.localPosition = position;
        _goalPosition = CameraObject.transform.position;
    }

    public float GetCameraSize()
    {
        return MainCamera.orthographicSize;
    }

    public void SetCameraSize(float size)
    {
        KillTweens();
        MainCamera.orthographicSize = size;
        _goalSize = size;
    }

    /// <summary>
    /// Turns the main camera's post-processing volume on or off.
    /// </summary>
    public void SwitchVolume(bool flg)
    {
        CameraObject.GetComponent<Volume>().enabled = flg;
    }

    public void SetVolume(VolumeProfile profile)
    {
        CameraObject.GetComponent<Volume>().profile = profile;
    }

    private Vector3 BasePosition()
    {
        return CameraPrm.CameraPosOffset;
    }

    /// <summary>
    /// The size of the base view; before CameraInit, that of the current screen.
    /// </summary>
    private float BaseSize()
    {
        return _baseSize > 0f ? _baseSize : ScreenSize();
    }

    private float ScreenSize()
    {
        if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenBattle() != null)
        {
            return CameraPrm.BattleCameraSize;
        }
        if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenDungeon() != null)
        {
            return CameraPrm.DungeonCameraSize;
        }
        return CameraPrm.DefalutCameraSize;
    }

    /// <summary>
    /// The view that holds every target: centred on them (plus the offsets, as fractions of the
    /// size), sized so that they fill zoomOutBorder of the height or width, between base /
    /// maxZoomIn and base * maxZoomOut.
    /// </summary>
    private void FrameTargets(float zoomOutBorder, float maxZoomIn, float maxZoomOut, float offsetX, float offsetY, float duration)
    {
        _targets.RemoveAll(t => t == null);
        if (_targets.Count == 0)
        {
            return;
        }
        float minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue, maxY = float.MinValue;
        foreach (var target in _targets)
        {
            var p = target.transform.position;
            minX = Mathf.Min(minX, p.x);
            maxX = Mathf.Max(maxX, p.x);
            minY = Mathf.Min(minY, p.y);
            maxY = Mathf.Max(maxY, p.y);
        }
        float halfExtent = Mathf.Max((maxY - minY) / 2f, (maxX - minX) / 2f / Aspect);
        float size = zoomOutBorder > 0f ? halfExtent / zoomOutBorder : halfExtent;
        size = Mathf.Clamp(size, BaseSize() / maxZoomIn, BaseSize() * maxZoomOut);
        var goal = new Vector3((minX + maxX) / 2f + offsetX * size, (minY + maxY) / 2f + offsetY * size, CameraPrm.CameraPosOffset.z);
        MoveTo(goal, size, duration, Ease.Linear);
    }

    private void MoveTo(Vector3 position, float size, float duration, Ease ease)
    {
        KillTweens();
        _goalPosition = position;
        _goalSize = size;
        if (duration <= 0f)
        {
            CameraObject.transform.position = position;
            MainCamera.orthographicSize = size;
            return;
        }
        _moveTweener = CameraObject.transform.DOMove(position, duration).SetEase(ease);
        _sizeTweener = MainCamera.DOOrthoSize(size, duration).SetEase(ease);
    }

    private void KillTweens()
    {
        _moveTweener.Kill();
        _sizeTweener.Kill();
        _moveTweener = null;
        _sizeTweener = null;
    }
}
