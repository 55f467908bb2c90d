/*
 * Declares serializable settings for sorting UI elements: DefaultOrderInLayerPrm holds one integer
 * order-in-layer value per widget, and CustomOrderInLayerPrm carries the same fields and defaults
 * without adding any. The other screen and prefab classes have no fields, so serializing them
 * stores no data.
 */
namespace SYS {

    [System.Serializable]
    public class ScreenTitleVariable
    {
    };

    [System.Serializable]
    public class ScreenQuestOrderVariable
    {
    };

    [System.Serializable]
    public class ScreenQuestBoardVariable
    {
    };

    [System.Serializable]
    public class ScreenClearDataVariable
    {
    };

    [System.Serializable]
    public class ScreenMemberSelectVariable
    {
    };

    [System.Serializable]
    public class ScreenMagicDescriptionVariable
    {
    }

    [System.Serializable]
    public class DefaultOrderInLayerPrm
    {
		// オーダーインレイヤ
		public int    BUIHitCounter                    = 50;
        public int    BDUIDungeonInfo                  = 50;
        public int    BDUIAmulet                       = 50;
        public int    BDUI_ButtonOPTION                = 50;
        public int    BDUI_Button_MENU                 = 50;
        public int    BDUIJewel                        = 50;
        public int    BDUIEnemyStausDetail             = 50;
        public int    BUIActionOrderList               = 50;
        public int    BUIWaveCounter                   = 50;
        /// <summary>
        /// At 52 this sits above the widgets left at 50 and below BDUIItem at 53 and the Lacrima
        /// and system message panels at 54, as a higher order in layer draws in front.
        /// </summary>
        public int    PanelBlackOut                    = 52;
        public int    BDUICharaStatus                  = 52;
        public int    BDUIItem                         = 53;
        public int    BDUILacrima                      = 54;
        public int    BDUISystemMessage                = 54;
        public int    BDUILantan                       = 50;
        public int    BDUIRewardBOX                    = 52;
    }

    /// <summary>
    /// Inherits every field and default from DefaultOrderInLayerPrm unchanged, so a new instance
    /// starts with the same numbers until edited in the inspector.
    /// </summary>
    [System.Serializable]
    public class CustomOrderInLayerPrm : DefaultOrderInLayerPrm
    {
    }
    
    [System.Serializable]
    public class BDUIStatusPrefab
    {
    }

    [System.Serializable]
    public class BDUIEnemyStausDetailPrefab
    {
    }

    [System.Serializable]
    public class BuffDebuffPrefab
    {
    }

    [System.Serializable]
    public class BUIHitCounter
    {
    }
    
    [System.Serializable]
    public class MessageAssistAction
    {
    }
}
