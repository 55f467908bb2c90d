/*
 * Copies this object's local position into b.SPOT_SHOW.POS, either on request or when its
 * RectTransform is resized.
 */
using UnityEngine;

public class BehaviorUpdateManager : MonoBehaviour
{
    public CUT.Behavior b; 

    public void SetPosUpdate()
    {
        b.SPOT_SHOW.POS = gameObject.transform.localPosition;
    }

    /// <summary>
    /// Unity calls this whenever the rect's dimensions change, so no manual call is needed.
    /// </summary>
    private void OnRectTransformDimensionsChange()
    {
        b.SPOT_SHOW.POS = gameObject.transform.localPosition;
    }

}
