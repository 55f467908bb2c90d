/// <summary>
/// Declares one ResetInstance method for implementers to clear their instance.
/// </summary>
public interface ISingletonScriptableObject
{
    void ResetInstance();
}
