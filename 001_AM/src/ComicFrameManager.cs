using UnityEngine;

/// <summary>
/// The comic frame laid over a cut scene, with the title logo that some frames show.
/// </summary>
public class ComicFrameManager : MonoBehaviour
{
    [SerializeField] private GameObject _logo;

    public void EnableLogo(bool flg)
    {
        _logo.SetActive(flg);
    }
}
