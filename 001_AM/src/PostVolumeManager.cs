using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using EVOLUME = COMDATA.VolumeParm.EVOLUME;

/// <summary>
/// Post-processing of the main camera: the strength of each screen effect, the custom profile
/// and the depth-of-field blur behind sub-screens.
/// </summary>
public class PostVolumeManager : MonoBehaviour
{
    // Effects in EVOLUME order: the E_CHANGE_ and E_KEEP_ values share this index.
    private const int EffectCount = (int)EVOLUME.E_KEEP_BLOOM;

    [SerializeField] private Volume _volume;
    [SerializeField] private Volume _depthVolume;

    private readonly float[] _effectValues = new float[EffectCount];
    private readonly Coroutine[] _effectRoutines = new Coroutine[EffectCount];

    /// <summary>
    /// Starts each parameter's effect. E_CHANGE_ effects rise to KeepValue over ChangeWait, hold
    /// for KeepWait and fade out again; E_KEEP_ effects rise and stay. In battle the waits follow
    /// game time, elsewhere real time.
    /// </summary>
    public void SetVolume(List<COMDATA.VolumeParm> volumeParms, bool battle)
    {
        foreach (var parm in volumeParms)
        {
            if (parm.eVOLUME == EVOLUME.E_KEEP_CUSTOMPROFILE)
            {
                _volume.profile = parm.CustomProfile;
                continue;
            }

            bool keep = parm.eVOLUME >= EVOLUME.E_KEEP_BLOOM;
            int index = keep ? parm.eVOLUME - EVOLUME.E_KEEP_BLOOM : (int)parm.eVOLUME;
            if (_effectRoutines[index] != null)
            {
                StopCoroutine(_effectRoutines[index]);
            }
            _effectRoutines[index] = StartCoroutine(CoEffect(index, parm, keep, battle));
        }
    }

    private IEnumerator CoEffect(int index, COMDATA.VolumeParm parm, bool keep, bool battle)
    {
        yield return CoFade(index, parm.KeepValue, parm.ChangeWait, battle);
        if (!keep)
        {
            yield return Wait(parm.KeepWait, battle);
            yield return CoFade(index, 0f, parm.ChangeWait, battle);
        }
        _effectRoutines[index] = null;
    }

    private IEnumerator CoFade(int index, float target, float duration, bool battle)
    {
        float start = _effectValues[index];
        float time = 0f;
        while (time < duration)
        {
            time += battle ? Time.deltaTime : Time.unscaledDeltaTime;
            _effectValues[index] = Mathf.Lerp(start, target, Mathf.Clamp01(time / duration));
            yield return null;
        }
        _effectValues[index] = target;
    }

    private object Wait(float seconds, bool battle)
    {
        return battle ? (object)new WaitForSeconds(seconds) : new WaitForSecondsRealtime(seconds);
    }

    /// <summary>
    /// Sets every effect to value at once, without a fade, for wait seconds, then puts the
    /// previous strengths back.
    /// </summary>
    public IEnumerator SetSpecialVolume(float wait, float value)
    {
        var previous = (float[])_effectValues.Clone();
        for (int i = 0; i < EffectCount; i++)
        {
            _effectValues[i] = value;
        }
        yield return new WaitForSeconds(wait);
        previous.CopyTo(_effectValues, 0);
    }

    /// <summary>
    /// Turns the depth-of-field blur on or off.
    /// </summary>
    public void SetDepth(bool flg)
    {
        _depthVolume.enabled = flg;
    }
}
