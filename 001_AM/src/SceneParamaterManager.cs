/// <summary>
/// Two static flags that keep their values across scene loads and start false.
/// </summary>
public static class SceneParamaterManager
{
    public static bool InitLoad { get; set; }
    public static bool Loaded { get; set; }
}
