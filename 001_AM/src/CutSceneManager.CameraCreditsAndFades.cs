/*
 * Runs the interactive and display steps of a cut scene. It gates input with a talk button and a
 * hold-to-skip shortcut, lifts HUD objects above the cut-scene layer and puts them back, and plays
 * credit and end-credit sequences. It also shakes or pans the camera, fades sprites and the
 * screen, and closes the scene. The coroutines share flags on the partial class: _skipFLG stops
 * camera moves, credit spawning and shortcut setup, and _endMSG lengthens the input delay and ends
 * the end credits. HUD pick-ups recorded in _bDUIPickUps by DisplayBDUi stay raised until
 * HIDEN_BDUIP or BDUIPickUpOFF restores them.
 */
using Common;
using DG.Tweening;
using CALBETEC.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TUT;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using AUDIO;
using CHAR;
using COMDATA;
using CUT;
using static FadeManager;
using static UtilityManager;
using UIImage = UnityEngine.UI.Image;

public partial class CutSceneManager
{
    /// <summary>
    /// Clears _scrollFlg after the wait, so scrolling stays flagged for that many seconds from when
    /// the coroutine starts.
    /// </summary>
    private IEnumerator WaitScrollTime(float wait)
    {
        yield return new WaitForSeconds(wait);
        _scrollFlg = false;
    }

    /// <summary>
    /// A null object skips even the wait; an empty trigger name waits but sets nothing.
    /// </summary>
    private IEnumerator WaitAnimate(GameObject obj, string trig, float wait)
    {
        if (obj != null)
        {
            yield return new WaitForSeconds(wait);

            if (trig != "")
            {
                // Called before SetTrigger so that any reset it performs cannot cancel the trigger
                // being set.
                ResetTriggers(obj.GetComponent<Animator>());

                obj.GetComponent<Animator>().SetTrigger(trig);
            }
        }
    }


    public IEnumerator ShowBattle(float wait = 0.0f, float scspeed = 0.25f, bool bgmstayloop = false)
    {
        yield break;
    }

    /// <summary>
    /// Marks the behavior as waiting and delays briefly. It then shows or hides the talk button and
    /// registers its shortcut. When skipping is allowed, it also adds the hold-to-skip icon.
    /// </summary>
    public IEnumerator Wait_buttonEvent(bool flg ,bool shortcutclear = true)
    {
        BehaviorWait = true;

        // With _endMSG set, the button appears after 3 seconds instead of 0.02.
        if (_endMSG)
        {
            yield return new WaitForSeconds(3.0f);
        }
        else
        {
            yield return new WaitForSeconds(0.02f);
        }

        _buttonEvent.SetActive(flg);

        // When the button is shown, its cut UI group is also enabled, made interactable and set to
        // block raycasts, because a non-interactable parent CanvasGroup would stop the button from
        // taking input.
        if (flg)
        {
            _cutUiObjectGroup.SetActive(true);
            _cutUiObjectGroup.GetComponent<CanvasGroup>().interactable = true;
            _cutUiObjectGroup.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }

        // Passing false keeps shortcut entries already registered elsewhere.
        if (shortcutclear)
        {
            ShortCutUIManager.Ins.ClearShortCut();
        }


        // While skipping, no shortcuts are registered.
        if (_skipFLG == false)
        {
            if (flg)
            {
                ShortCutUIManager.Ins.SetConsole(_buttonEvent, ESHORTCUTLAYOUT.TALK, "", false, true, CUTDATA.NAME, false, false, false, 1f, null, false, false, false);
            }
            else
            {
                ShortCutUIManager.Ins.ClearShortCut();
            }

            // Hold-to-skip is offered only when the cut data allows skipping and this is not the
            // end message.
            if (CUTDATA.SKIP_OK && !_endMSG)
            {
                // The previous skip icon is destroyed before a new one is made, so _holdshortcht
                // always refers to the current icon.
                Destroy(_holdshortcht);
                _holdshortcht = ShortCutUIManager.Ins.SetConsole(_buttonNextCut, ESHORTCUTLAYOUT.TOP_R, UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SKIP.ToString()), false, false, CUTDATA.NAME, true, false, false, 1f, null, true, true, false);

                _buttonNextCut.GetComponent<ButtonIndicatorHoldController>().Init(_holdshortcht);
                // Each elapsed value sets the ring fill to elapsed / holdTime, so 0.75 s held with
                // a holdTime of 1.5 gives 0.5. Any nonzero fill starts a low vibration, and a fill
                // of exactly 1 stops it and fades the ring out over 0.2 s.
                _buttonNextCut.GetComponent<ButtonIndicatorHoldController>().elapsed.Subscribe(x =>
                {
                    _holdshortcht.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<UIImage>().fillAmount = x / _buttonNextCut.GetComponent<ButtonIndicatorHoldController>().holdTime;

                    if (_holdshortcht.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<UIImage>().fillAmount != 0)
                    {
                        VibrationManager.Ins.StartVibration(AudioManager.EVIBERATION.SUPER_LOW.ToString());
                    }

                    if (_holdshortcht.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<UIImage>().fillAmount == 1)
                    {
                        VibrationManager.Ins.StopVibration();
                        _holdshortcht.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<Image>().DOFade(0, 0.2f).SetEase(Ease.InCubic);
                    }

                });
            }

        }
    }


    /// <summary>
    /// Changes only whether the next-cut button takes clicks and blocks raycasts; alpha is left
    /// alone, so the button stays visible.
    /// </summary>
    private void SwitchNextCutButton(bool flg)
    {
        _buttonNextCut.GetComponent<CanvasGroup>().interactable = flg;
        _buttonNextCut.GetComponent<CanvasGroup>().blocksRaycasts = flg;
    }

    public void AddTutorial(Tutorial tutorial)
    {
    }
    
    public void AddTutorial(List<Tutorial> tutorials)
    {
        foreach (var x in tutorials)
        {
        }
    }

    public void SetShadow()
    {
    }
    /// <summary>
    /// Does nothing while skipping. PAN_ZOOM passes the whole control to the camera, RESET eases
    /// back over DURATION, and any other control type has no effect.
    /// </summary>
    public void CoCameraControl(CameraControl c, int BSEQ)
    {
        if (_skipFLG == true)
        {
            return;
        }

        switch (c.ECAMERA_CONTROL)
        {

            case ECAMERA_CONTROL.PAN_ZOOM:
                _battleCamera.CameraManualControl(c);
                break;
            case ECAMERA_CONTROL.RESET:
                _battleCamera.CameraReset(c.DURATION);
                break;

        }
    }

    public IEnumerator CoPlayPAN(Behavior b)
    {

        yield return new WaitForSeconds(0.1f);
        
    }

    /// <summary>
    /// Lifts one HUD object above the cut-scene layer and saves its previous active state and
    /// sorting order in a BDUIPickUp, so a later restore can put them back.
    /// </summary>
    public void DisplayBDUi(EUIOBJ eEUIOBJ)
    {
        BDUIPickUp b = new BDUIPickUp();

        // Returns without recording anything when the HUD screen has not been created.
        if (_screenBDUI == null)
        {
            Debug.Log("BDUI 未生成");
            return;
        }

        b.UIOBJ = BDUIManager.Ins.GetUIObject(eEUIOBJ);
        // The active flag is read before SetActive(true); otherwise the restore would always
        // re-enable the object.
        b.bk_ActiveFlg = b.UIOBJ.activeSelf;
        b.UIOBJ.SetActive(true);
        b.bk_OrderinLayer = b.UIOBJ.GetComponent<Canvas>().sortingOrder;

        // LACRIMA is placed one above the pick-up order. With BDUIPickUpOder 50 it gets 51 and the
        // others get 50, so it draws over other lifted objects.
        if (eEUIOBJ == EUIOBJ.LACRIMA)
        {
            b.UIOBJ.GetComponent<Canvas>().sortingOrder = _screenCutVariable.BDUIPickUpOder + 1;
        }
        else
        {
            b.UIOBJ.GetComponent<Canvas>().sortingOrder = _screenCutVariable.BDUIPickUpOder;

        }

        
        // Only ITEM and MENU are made interactive. These CanvasGroup flags are not saved in the
        // record, so restoring does not change them back.
        if (eEUIOBJ == EUIOBJ.ITEM || eEUIOBJ == EUIOBJ.MENU)
        {
            GetCanvasGroup(b.UIOBJ).interactable = true;
            GetCanvasGroup(b.UIOBJ).blocksRaycasts = true;
        }


        Debug.Log($"DisplayBDUi bk_OrderinLayer {b.bk_OrderinLayer}");
        Debug.Log($"DisplayBDUi {b.UIOBJ.name} {b.UIOBJ.GetComponent<Canvas>().sortingOrder}");

        // Lifting the same object twice adds two records. Say its original order is 10: the first
        // record saves 10 and the second saves 50. Restore runs in list order, so the object ends
        // at 50.
        _bDUIPickUps.Add(b);
    }
    /// <summary>
    /// Writes each record's saved sorting order and active state back, then empties the list. If
    /// nothing is lifted, it logs and returns.
    /// </summary>
    public void HIDEN_BDUIP()
    {
        if (_bDUIPickUps.Count == 0)
        {
            Debug.Log("PickUp中のBDUIなし");
            return;
        }

        foreach (var bd in _bDUIPickUps)
        {
            bd.UIOBJ.GetComponent<Canvas>().sortingOrder = bd.bk_OrderinLayer;

            Debug.Log($"HIDEN_BDUIP {bd.UIOBJ.name} {bd.UIOBJ.GetComponent<Canvas>().sortingOrder}");

            bd.UIOBJ.SetActive(bd.bk_ActiveFlg);
        }

    _bDUIPickUps.Clear();
    }

    /// <summary>
    /// Restores after the delay. The list is checked after the wait, so pick-ups added during the
    /// wait are restored too.
    /// </summary>
    public IEnumerator BDUIPickUpOFF(float wait)
    {
        yield return new WaitForSeconds(wait);

        if (_bDUIPickUps.Count == 0)
        {
            Debug.Log("PickUp中のBDUIなし");
            yield break;
        }

        _bDUIPickUps.ForEach(bd =>
        {
            Debug.Log($"BDUIPickUpOFF {bd.UIOBJ.name} {bd.UIOBJ.GetComponent<Canvas>().sortingOrder}");

            bd.UIOBJ.GetComponent<Canvas>().sortingOrder = bd.bk_OrderinLayer;

            bd.UIOBJ.SetActive(bd.bk_ActiveFlg);
        });


        _bDUIPickUps.Clear();
    }


    /// <summary>
    /// Restores immediately and returns quietly when nothing is lifted.
    /// </summary>
    public void BDUIPickUpOFF()
    {
        if (_bDUIPickUps.Count == 0)
        {
            return;
        }

        _bDUIPickUps.ForEach(bd =>
        {
            Debug.Log($"BDUIPickUpOFF {bd.UIOBJ.name} {bd.UIOBJ.GetComponent<Canvas>().sortingOrder}");

            bd.UIOBJ.GetComponent<Canvas>().sortingOrder = bd.bk_OrderinLayer;

            bd.UIOBJ.SetActive(bd.bk_ActiveFlg);
        });


        _bDUIPickUps.Clear();
    }



    /// <summary>
    /// Lifts one object for wait seconds and restores it itself, using locals instead of
    /// _bDUIPickUps, so the other restore methods never see it. LACRIMA gets no extra step here.
    /// </summary>
    public IEnumerator DisplayBDUi(EUIOBJ eEUIOBJ, float wait)
    {
        if (_screenBDUI == null)
        {
            Debug.Log("BDUI 未生成");
            yield break;
        }

        GameObject UIOBJ = _bDUIManager.GetUIObject(eEUIOBJ);

        bool bk_activeFlg = UIOBJ.activeSelf;
        UIOBJ.SetActive(true);
        int bk_orderinlayer = UIOBJ.GetComponent<Canvas>().sortingOrder;

        UIOBJ.GetComponent<Canvas>().sortingOrder = _screenCutVariable.BDUIPickUpOder;

        Debug.Log($"DisplayBDUi {UIOBJ.name} {UIOBJ.GetComponent<Canvas>().sortingOrder}");

        
        switch (eEUIOBJ)
        {
            case EUIOBJ.ITEM:
                GetCanvasGroup(UIOBJ).interactable = true;
                GetCanvasGroup(UIOBJ).blocksRaycasts = true;
                break;
            case EUIOBJ.MENU:
                GetCanvasGroup(UIOBJ).interactable = true;
                GetCanvasGroup(UIOBJ).blocksRaycasts = true;
                break;

        }

        
        // The restore below runs only if the coroutine reaches the end; if it is stopped during
        // the wait, the object keeps the lifted order.
        yield return new WaitForSeconds(wait);

        UIOBJ.GetComponent<Canvas>().sortingOrder = bk_orderinlayer;

        UIOBJ.SetActive(bk_activeFlg);
    }

    /// <summary>
    /// Blocks the skip control and silences the BGM. After 0.6 s it shows the auto-save message
    /// through a credit UI for 2 s, then destroys the UI and re-enables skipping.
    /// </summary>
    public IEnumerator ShowAuto()
    {

        _buttonNextCut.GetComponent<ButtonIndicatorHoldController>().SetEnable(false);

        AudioManager.Ins.StopBGM();
        AudioManager.Ins.ClearBGMClip();

        yield return new WaitForSeconds(0.6f);
        CREDIT.CreditViewData Cr = new CREDIT.CreditViewData();

        // The message is set up as a credit entry: placed at the origin, title size 34, a 0.5 s
        // title fade and no logo. Its 2 s duration matches the wait below.
        Cr.TITLE_ECUTTALK = ECUTTALK.CUTTALK_AUTO_SAVE_001;
        Cr.Duration = 2;
        Cr.TitleFontSize = 34;
        Cr.Position = new Vector3(0, 0f);
        Cr.TitleFadeDuration = 0.5f;
        Cr.LogoFLG = false;

        GameObject creditUI = Instantiate(_CreditUIPrefab);
        creditUI.transform.SetParent(GameManager.Ins._canvasSub.transform);

        creditUI.GetComponent<CREDIT.CreditUIManager>().ShowCredit(Cr);

        

        yield return new WaitForSeconds(2.0F);

        _buttonNextCut.GetComponent<ButtonIndicatorHoldController>().SetEnable(true);
        Destroy(creditUI);


    }


    /// <summary>
    /// Spawns one credit UI per entry, spaced CREDIT_DURATION apart. For example, three entries at
    /// 2 s take 6 s including the wait after the last one. While skipping, nothing is spawned but
    /// each wait still happens.
    /// </summary>
    public IEnumerator ShowCredit(Behavior b)
    {
        CreditSkip();

        // A single WaitForSeconds is reused for every step instead of creating one per iteration.
        WaitForSeconds waitmin = new WaitForSeconds(b.CREDIT_DURATION);

        for (int i = 0; i < b.CREDITs.Count; i++)
        {
            if (_skipFLG == false)
            {
                GameObject creditUI = Instantiate(_CreditUIPrefab);
                creditUI.transform.SetParent(GameManager.Ins._canvasSub.transform);

                creditUI.GetComponent<CREDIT.CreditUIManager>().ShowCredit(b.CREDITs[i]);

                // Spawned credits are kept so that Terminate can destroy any that remain when the
                // scene was skipped.
                _creditObjs.Add(creditUI);
            }

            yield return waitmin;
        }
    }

    /// <summary>
    /// Sets up the same hold-to-skip icon as Wait_buttonEvent. The callback checks _holdshortcht
    /// first, because a later call destroys the icon and a destroyed Unity object compares equal to
    /// null.
    /// </summary>
    public void CreditSkip()
    {
        if (CUTDATA.SKIP_OK)
        {
            Destroy(_holdshortcht);
            _holdshortcht = ShortCutUIManager.Ins.SetConsole(_buttonNextCut, ESHORTCUTLAYOUT.TOP_R, UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SKIP.ToString()), false, false, CUTDATA.NAME, true, false, false, 1f, null, true, true, false);

            _buttonNextCut.GetComponent<ButtonIndicatorHoldController>().Init(_holdshortcht);
            _buttonNextCut.GetComponent<ButtonIndicatorHoldController>().elapsed.Subscribe(x =>
            {
                if (_holdshortcht != null)
                {
                    _holdshortcht.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<UIImage>().fillAmount = x / _buttonNextCut.GetComponent<ButtonIndicatorHoldController>().holdTime;

                    if (_holdshortcht.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<UIImage>().fillAmount != 0)
                    {
                        VibrationManager.Ins.StartVibration(AudioManager.EVIBERATION.SUPER_LOW.ToString());
                    }

                    if (_holdshortcht.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<UIImage>().fillAmount == 1)
                    {
                        VibrationManager.Ins.StopVibration();

                        _holdshortcht.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<Image>().DOFade(0, 0.2f).SetEase(Ease.InCubic);
                    }
                }

            });
        }
    }


    /// <summary>
    /// Always destroys the current frame first and creates a new one only when FRAME_ENABLE is set.
    /// A behavior with it off therefore just removes the frame.
    /// </summary>
    public void SetComicFrame(Behavior b)
    {
        Destroy(_ComicFrame);

        if (b.FRAME_ENABLE)
        {
            _ComicFrame = Instantiate(_ComicFramePrefab);

            // The frame starts transparent and fades in over 1 second, after being placed at the
            // origin of the sub canvas.
            _ComicFrame.GetComponent<CanvasGroup>().alpha = 0;

            _ComicFrame.transform.SetParent(GameManager.Ins._canvasSub.transform);

            _ComicFrame.transform.localPosition = Vector3.zero;

            _ComicFrame.GetComponent<CanvasGroup>().DOFade(3, 1);

            _ComicFrame.GetComponent<ComicFrameManager>().EnableLogo(b.LOGO_ENABLE);
        }
    }


    /// <summary>
    /// Shows the end-credit entries inside the comic frame. Each entry is started with the
    /// behavior's END_CREDIT_DURATION and followed by its own NextDuration wait. Afterwards it
    /// waits half of END_CREDIT_DURATION (2 s for 4), clears BehaviorWait and advances with
    /// NextBehavior.
    /// </summary>
    public IEnumerator ShowEndCredit(Behavior b)
    {
        CreditSkip();


        for (int i = 0; i < b.END_CREDITs.Count; i++)
        {
            // Once the end message is set, the frame is destroyed and the remaining entries are
            // dropped, but the closing wait and NextBehavior still run.
            if (_endMSG)
            {
                Destroy(_ComicFrame);
                break;
            }
          
            
            GameObject creditUI = Instantiate(_EndCreditUIPrefab);
            // Unity throws when assigning a tag that is not defined in the project's tag list.
            creditUI.tag = "cr";
            
            // Without a frame the entry is not shown, and the loop continues without its
            // NextDuration wait.
            if (_ComicFrame == null || creditUI == null)
            {
                continue;
            }
            


            creditUI.transform.SetParent(_ComicFrame.transform);
            // The entry is placed at END_CREDIT_POS_X, with y and z at 0 relative to the frame.
            creditUI.transform.localPosition = new Vector3(b.END_CREDIT_POS_X, 0, 0);

            // Writes into the behavior's own entry, so the data keeps this total duration after
            // the run.
            b.END_CREDITs[i].TotalDuration = b.END_CREDIT_DURATION;

            creditUI.GetComponent<CREDIT.EndCreditUIManager>().ShowCredit(b.END_CREDITs[i]);
            yield return new WaitForSeconds(b.END_CREDITs[i].NextDuration);
        }


        yield return new WaitForSeconds(b.END_CREDIT_DURATION/2);
        BehaviorWait = false;
        NextBehavior();
    }



    /// <summary>
    /// Always uses the 0.02 s delay and always clears shortcuts first. It offers hold-to-skip
    /// whenever skipping is allowed, whatever _endMSG says. It does not set BehaviorWait or call
    /// Init on the hold controller. On a full fill it fades the ring without stopping the
    /// vibration.
    /// </summary>
    public IEnumerator Wait_buttonEvent(bool flg, float wait)
    {
        yield return new WaitForSeconds(0.02f);

        _buttonEvent.SetActive(flg);

        if (flg)
        {
            _cutUiObjectGroup.SetActive(true);
            _cutUiObjectGroup.GetComponent<CanvasGroup>().interactable = true;
            _cutUiObjectGroup.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }



        ShortCutUIManager.Ins.ClearShortCut();

        if (_skipFLG == false)
        {
            if (flg)
            {
                ShortCutUIManager.Ins.SetConsole(_buttonEvent, ESHORTCUTLAYOUT.TALK, "", false, true, CUTDATA.NAME, false, false, false, 1f, null, false, false, false);
            }
            else
            {
                ShortCutUIManager.Ins.ClearShortCut();
            }

            if (CUTDATA.SKIP_OK)
            {
                Destroy(_holdshortcht);
                _holdshortcht = ShortCutUIManager.Ins.SetConsole(_buttonNextCut, ESHORTCUTLAYOUT.TOP_R, UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SKIP.ToString()), false, false, CUTDATA.NAME, true, false, false, 1f, null, true, true, false);

                _buttonNextCut.GetComponent<ButtonIndicatorHoldController>().elapsed.Subscribe(x =>
                {
                    _holdshortcht.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<UIImage>().fillAmount = x / _buttonNextCut.GetComponent<ButtonIndicatorHoldController>().holdTime;

                    if (_holdshortcht.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<UIImage>().fillAmount != 0)
                    {
                        VibrationManager.Ins.StartVibration(AudioManager.EVIBERATION.SUPER_LOW.ToString());
                    }

                    if (_holdshortcht.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<UIImage>().fillAmount == 1)
                    {
                        _holdshortcht.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<Image>().DOFade(0, 0.2f).SetEase(Ease.InCubic);
                    }
                });
            }

        }
    }


    /// <summary>
    /// Clears ShakeFLG once the shake duration has passed, so the next ShakeCamera call can start a
    /// new shake.
    /// </summary>
    public IEnumerator CancelbShakeCamera(float wait)
    {
        yield return new WaitForSeconds(wait);
        ShakeFLG = false;
    }

    /// <summary>
    /// A shake already running is not restarted, but every call still calls TaskVibe with 0.2 and
    /// half the strength; a strength of 1.0 passes 0.5.
    /// </summary>
    public void ShakeCamera(float dur, float str, int vib)
    {
        if (!ShakeFLG)
        {
            ShakeFLG = true;
            // DOTween arguments: duration, strength, vibrato, randomness 0, no snapping, and
            // fade-out enabled.
            transform.DOShakePosition(dur, str, vib, 0, false, true);
            StartCoroutine(CancelbShakeCamera(dur));
        }

        AudioManager.Ins.TaskVibe(0.2f, str / 2);
    }
    /// <summary>
    /// Clears the flag on the parent BattleManager instead of on this component.
    /// </summary>
    private IEnumerator CancelShakeCamera(float wait)
    {
        yield return new WaitForSeconds(wait);
        gameObject.GetComponentInParent<BattleManager>().ShakeFLG = false;
    }

    /// <summary>
    /// Runs Fade as its own coroutine, so the caller continues without waiting for it.
    /// </summary>
    public void DeathFade(GameObject C, int DURATION = 0, float DURATION_SUB = 0.2f, GameObject sh = null)
    {
        StartCoroutine(Fade(C, DURATION, DURATION_SUB, sh));
    }
    /// <summary>
    /// Lowers alpha from 1.0 to 0 in 101 steps of 0.01, on a 0.5 grey tint. It waits DURATION_SUB
    /// after the sprite's update and again after the shadow's. With 0.2 s that is about 20.2 s, or
    /// 40.4 s with a shadow. Then it deactivates C.
    /// </summary>
    public IEnumerator Fade(GameObject C, int DURATION = 0, float DURATION_SUB = 0.2f, GameObject sh = null)
    {
        WaitForSeconds waitmin = new WaitForSeconds(DURATION_SUB);

        for (int n = 100; n >= 0; n--)
        {
            if (C != null)
            {

                // The unlit material and the colour are both set again on every step.
                C.GetComponent<SpriteRenderer>().material = _spriteUnli;
                C.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, (n / 100f)); ;
                yield return waitmin;
            }
            if (sh != null)
            {

                sh.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, (n / 100f));
                yield return waitmin;
            }
        }

        C.SetActive(false);
    }

    /// <summary>
    /// Finds the shadow object by matching type and numeric ID in OBJLISTs. Player IDs go through
    /// GetCharaID first. FX and unlisted types return null.
    /// </summary>
    public GameObject GetObjSh(ID_DATA id)
    {
        GameObject ret = null;

        switch (id.OBJIDTYPE)
        {
            case EOBJIDTYPE.PLAYER:

                ObjList objlist_pc = OBJLISTs.Find(ol => ol.OBJIDTYPE == id.OBJIDTYPE && ol.ID == (int)GetCharaID(id.CHARAID));

                ret = objlist_pc.SHADOW;


                break;
            case EOBJIDTYPE.ENEMY:
                ObjList objlist_enemy = OBJLISTs.Find(ol => ol.OBJIDTYPE == id.OBJIDTYPE && ol.ID == (int)id.ENEMYID);

                ret = objlist_enemy.SHADOW;


                break;
            case EOBJIDTYPE.OBJECT:
                ObjList objlist_object = OBJLISTs.Find(ol => ol.OBJIDTYPE == id.OBJIDTYPE && ol.ID == (int)id.OBJID);

                ret = objlist_object.SHADOW;


                break;
            case EOBJIDTYPE.FX:
                Debug.Log("Fxにシャドーオブジェクトは存在しない");


                break;

        }
        return ret;
    }


    /// <summary>
    /// Plays the end sound and starts the BATTLEIN fade. It fades this CanvasGroup out over
    /// DURATION_SUB, holds for DURATION, then fades it back in.
    /// </summary>
    public IEnumerator CoAntenNoBehavior(float DURATION = 0, float DURATION_SUB = 0)
    {

        AudioManager.Ins.PlaySE(AUDIO.ESE.EVENT_END);

        StartFade(EFADETYPE.BATTLEIN, false);
        gameObject.GetComponent<CanvasGroup>().DOFade(0, DURATION_SUB);
        yield return new WaitForSeconds(DURATION);
        gameObject.GetComponent<CanvasGroup>().DOFade(1, DURATION_SUB);
    }
    /// <summary>
    /// Does the same fade out, hold and fade in, but without the sound or the screen fade.
    /// </summary>
    public IEnumerator CoMeitenNoBehavior(float DURATION = 0, float DURATION_SUB = 0)
    {
        gameObject.GetComponent<CanvasGroup>().DOFade(0, DURATION_SUB);
        yield return new WaitForSeconds(DURATION);
        gameObject.GetComponent<CanvasGroup>().DOFade(1, DURATION_SUB);
    }



    /// <summary>
    /// Runs in the opposite direction: fades this group in to 1, holds, then fades it to 0.
    /// WaitBehavior is started alongside and is not awaited.
    /// </summary>
    public IEnumerator CoAnten(float DURATION = 0, float DURATION_SUB = 0)
    {
        AudioManager.Ins.PlaySE(AUDIO.ESE.EVENT_END);

        StartFade(EFADETYPE.BATTLEIN, false);
        gameObject.GetComponent<CanvasGroup>().DOFade(1, DURATION_SUB);

        base.StartCoroutine(WaitBehavior(DURATION_SUB));
        yield return new WaitForSeconds(DURATION);
        gameObject.GetComponent<CanvasGroup>().DOFade(0, DURATION_SUB);
    }


    /// <summary>
    /// Fades out, holds for DURATION and fades back in. WaitBehavior runs alongside, as in CoAnten.
    /// </summary>
    public IEnumerator CoMeiten(float DURATION = 0, float DURATION_SUB = 0)
    {
        gameObject.GetComponent<CanvasGroup>().DOFade(0, DURATION_SUB);
        base.StartCoroutine(WaitBehavior(DURATION_SUB));
        yield return new WaitForSeconds(DURATION);
        gameObject.GetComponent<CanvasGroup>().DOFade(1, DURATION_SUB);
    }


    /// <summary>
    /// Closes the cut scene. After a skip it first removes the camera control, leftover credits,
    /// sound and the name board, and clears _skipFLG. It then plays the end sound, fades and clears
    /// shortcuts. Finally it records the clear, optionally opens the guild screen and calls
    /// ScreenClose.
    /// </summary>
    public IEnumerator Terminate(bool dungenflg = false, bool gotoguild = false, bool cancelcrealcut = false)
    {
        UtilityManager.Ins.DungeonScreenControl(false, EUIOBJ.NONE);

        if (_skipFLG)
        {
            _battleCamera.DisabledProCamera2D();
            _creditObjs.ForEach(c =>
            {
                // Credits already destroyed compare equal to null, so only live ones are
                // destroyed.
                if (c != null)
                {
                    Destroy(c);
                }
            });


            AudioManager.Ins.StopSE();

            UtilityManager.Ins.AwayNameBoard();

            _skipFLG = false;
        }

        AudioManager.Ins.PlaySE(AUDIO.ESE.EVENT_END);

        StartFade(EFADETYPE.BATTLEIN, false);

        ShortCutUIManager.Ins.ClearShortCut();

        yield return new WaitForSeconds(_systemVariableMaster.ScreenCut.TerminateWait);



        // Unless cancelled, the cut counts as cleared. Its ID goes to the archive record under
        // CUT_SCENE and is appended to the temporary quest list when a quest exists; the list is
        // created on first use.
        if (cancelcrealcut == false)
        {
            ACH.UpdateArchiveRecordData_in _UpdateArchiveRecordData_In = new ACH.UpdateArchiveRecordData_in();

            _UpdateArchiveRecordData_In.eCONDITION = ACH.ECONDITION.CUT_SCENE;
            _UpdateArchiveRecordData_In.CUTID = CUTDATA.ID;

            _saveData.archiverecord.UpdateArchiveRecordData(_UpdateArchiveRecordData_In);

            if (_saveData.tmpQuestData != null)
            {
                if (_saveData.tmpQuestData.TEMP_CLEAR_CUTIDs == null)
                {
                    _saveData.tmpQuestData.TEMP_CLEAR_CUTIDs = new List<ECUTID>();
                }

                _saveData.tmpQuestData.TEMP_CLEAR_CUTIDs.Add(CUTDATA.ID);
            }
        }

        // The total delay is twice TerminateWait; for example, 0.5 gives 1 s before closing.
        yield return new WaitForSeconds(_systemVariableMaster.ScreenCut.TerminateWait);

        // The guild screen is opened before ScreenClose, in the same frame.
        if (gotoguild)
        {
            GameManager.Ins.OpenGuildScrean();
        }

        ScreenClose(dungenflg);
    }


    /// <summary>
    /// Replaces the character's animator controller with the one the chara master lists for its ID.
    /// </summary>
    private void SetAnimation(GameObject BChara, CharaData charadata)
    {
        Animator BAnim = BChara.GetComponent<Animator>();
        Chara charamaster = _charaMaster.Charas.Find(ch => ch.ID == charadata.PlayerData.eCHARAID);

        BAnim.runtimeAnimatorController = charamaster.ANIMATOR_CONTROLLER;
    }



}
