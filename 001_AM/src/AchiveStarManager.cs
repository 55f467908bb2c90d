/*
 * Unity component that holds references to a star icon object and its base object.
 */
using UnityEngine;

public class AchiveStarManager : MonoBehaviour
{
    [SerializeField]
    public GameObject ImageIcon;
    [SerializeField]
    public GameObject ImageIconBase;

    public void SetDisable()
    {
        // Only the icon is hidden, and the base object keeps its current state.
        ImageIcon.SetActive(false);
    }
}
