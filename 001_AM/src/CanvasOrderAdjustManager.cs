/*
 * On Start, adds 100 to the sortingOrder of every Canvas found below this object, including
 * inactive ones, but not of a Canvas on this object itself.
 */
using UnityEngine;

public class CanvasOrderAdjustManager : MonoBehaviour
{
    [SerializeField]
    public int _adjustOrder;

    void Start()
    {
        Transform[] childrenList = GetChildrenRecursive(this.gameObject.transform, false);
        for (int n = 0; n < childrenList.Length; n++)
        {
            if (childrenList[n].GetComponent<Canvas>())
            {
                childrenList[n].GetComponent<Canvas>().sortingOrder += 100;
            }
        }

    }

    /// <summary>
    /// GetComponentsInChildren returns the parent first, so copying from index 1 drops it. The
    /// array always holds at least the parent, so the length minus one is never negative.
    /// </summary>
    private static Transform[] GetChildrenRecursive(Transform parent, bool includeParent = true)
    {
        Transform[] all = parent.GetComponentsInChildren<Transform>(true);
        if (includeParent)
        {
            return all;
        }
        Transform[] children = new Transform[all.Length - 1];
        System.Array.Copy(all, 1, children, 0, children.Length);
        return children;
    }

}
