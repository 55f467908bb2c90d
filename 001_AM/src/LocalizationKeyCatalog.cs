/// <summary>
/// The string table a LocalizationEvent reads its key from; None leaves the authored text.
/// </summary>
public enum LocalizationKeyCatalog
{
    None,
}
