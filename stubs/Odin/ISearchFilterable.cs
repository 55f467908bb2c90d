// Stand-in for Odin Inspector's Sirenix.OdinInspector.ISearchFilterable (the library is not here): what the
// inspector's search asks of an object.
namespace Sirenix.OdinInspector
{
    public interface ISearchFilterable
    {
        bool IsMatch(string searchString);
    }
}
