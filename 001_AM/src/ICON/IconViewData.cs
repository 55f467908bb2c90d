using UnityEngine;

namespace ICON
{
    /// <summary>
    /// What a rank bonus icon shows: its rank number, image, state, and the amulet it gives if any.
    /// </summary>
    public class IconViewData
    {
        public int No;
        public RestManager.EVIEW_MODE eVIEW_MODE;
        public Sprite IconSprite;
        public AMULET.Amulet amulet;
        public EICONSTATUS Status;
    }
}
