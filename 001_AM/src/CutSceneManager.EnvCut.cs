/*
 * Adds to the partial CutSceneManager a public UpdateEnvCut method taking a Behavior and two
 * optional flags, both false by default.
 */
using CUT;
using UnityEngine;
using DG.Tweening;
using Cysharp.Threading.Tasks;

public partial class CutSceneManager : MonoBehaviour
{
    public void UpdateEnvCut(Behavior b, bool firstflg = false, bool nochagebg = false)
    {
    }
}
