/*
 * Serializable camera zoom tuning for battle, grouped by name suffix: Default values, an
 * unsuffixed set with size-tiered zoom-in limits, a One set, a Pan set, and camera offsets per
 * size tier. Every field is a float with an inline default, so a new instance starts fully set.
 */
namespace SYS
{
    [System.Serializable]
    public class BattleZoomVariable
    {
        public float DefaultOffsetX;
        public float DefaultOffsetY;

        /// <summary>
        /// In every group the zoom-out border (0.6) sits above the zoom-in border (0.2), and both
        /// smoothness values default to 0.1.
        /// </summary>
        public float DefaultMaxZoomOutAmount = 3.0f;
        public float DefaultMaxZoomInAmount = 3.0f;
        public float DefaultZoomInSmoothness = 0.1f;
        public float DefaultZoomOutSmoothness = 0.1f;
        public float DefaultZoomOutBorder = 0.6f;
        public float DefaultZoomInBorder = 0.2f;

        public float MaxZoomOutAmount = 3.0f;
        public float MaxZoomInAmount = 3.0f;
        /// <summary>
        /// Zoom-in limits drop across the suffixes: 3.0 unsuffixed, 2.9 for _L, 2.8 for _LL, 2.0
        /// for _XLL and 1.0 for _LAV.
        /// </summary>
        public float MaxZoomInAmount_L = 2.9f;
        public float MaxZoomInAmount_LL = 2.8f;
        public float MaxZoomInAmount_XLL = 2.0f;
        public float MaxZoomInAmount_LAV = 1.0f;
        public float ZoomInSmoothness = 0.1f;
        public float ZoomOutSmoothness = 0.1f;

        /// <summary>
        /// The One set reverses the usual ratio: zoom-out is limited to 1.0 while zoom-in allows
        /// 4.0.
        /// </summary>
        public float MaxZoomOutAmountOne = 1.0f;
        public float MaxZoomInAmountOne = 4.0f;
        public float ZoomInSmoothnessOne = 0.1f;
        public float ZoomOutSmoothnessOne = 0.1f;

        /// <summary>
        /// The Pan set has its own borders and 2.0 limits, smaller than the 3.0 defaults.
        /// </summary>
        public float ZoomOutBorderPan = 0.6f;
        public float ZoomInBorderPan = 0.2f;
        public float MaxZoomOutAmountPan = 2.0f;
        public float MaxZoomInAmountPan = 2.0f;
        public float ZoomInSmoothnessPan = 0.1f;
        public float ZoomOutSmoothnessPan = 0.1f;

        /// <summary>
        /// Vertical offsets grow with the suffix: 0.25 for the base, _S and _M, then 0.4, 0.5, 0.6
        /// and 0.9 for _L through _LAV.
        /// </summary>
        public float BattleCameraOffsetX = 0.1f;
        public float BattleCameraOffsetY = 0.25f;
        public float BattleCameraOffsetY_S = 0.25f;
        public float BattleCameraOffsetY_M = 0.25f;
        public float BattleCameraOffsetY_L = 0.4f;
        public float BattleCameraOffsetY_LL = 0.5f;
        public float BattleCameraOffsetY_XLL = 0.6f;
        public float BattleCameraOffsetY_LAV = 0.9f;
    }
}
