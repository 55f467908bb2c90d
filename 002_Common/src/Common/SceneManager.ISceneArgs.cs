namespace Common
{
	public partial class SceneManager
	{
		/// <summary>
		/// Marks the argument objects that AddScene hands to the scene it loads.
		/// </summary>
		public interface ISceneArgs
		{
		}
	}
}
