/// <summary>
/// Four bookshelf modes, numbered in declaration order from SAVE as 0 to BOOKMARK as 3.
/// </summary>
public enum EBookShelfMode
{
	SAVE,
	LOAD,
	VIEWMODE,
	BOOKMARK,
}
