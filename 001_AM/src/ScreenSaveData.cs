/// <summary>
/// Screen settings kept in the save, such as the amulet select screen's filter.
/// </summary>
[System.Serializable]
public class ScreenSaveData
{
    public ScreenAmuletSelected ScreenAmuletSelected = new ScreenAmuletSelected();
}
