/*
 * Groups zoom settings for a camera target; DG.Tweening is imported for the Ease type of ZoomEase,
 * and every float starts at 0.
 */
using DG.Tweening;

namespace CUT
{
    /// <summary>
    /// Zoom settings for a camera target.
    /// </summary>
    [System.Serializable]
    public class ProCameraData
    {
        public float ZoomRate;
        public float ZoomDuration;
        public Ease ZoomEase;
        public float ZoomOffsetX;
        public float ZoomOffsetY;
        public float ZoomInSmoothnessOne;
        public float ZoomOutSmoothnessOne;
        public float MaxZoomInAmountOne;
        public float MaxZoomOutAmountOne;
    }
}
