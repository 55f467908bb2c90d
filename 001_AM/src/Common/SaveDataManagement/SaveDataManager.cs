using Cysharp.Threading.Tasks;

namespace Common.SaveDataManagement
{
    /// <summary>
    /// Save storage by name: each name is one save file holding one data object under that name.
    /// Loads wait until Initialize has prepared the storage.
    /// </summary>
    public class SaveDataManager : SingletonMonoBehaviour<SaveDataManager>
    {
        private bool _initialized;

        public UniTask Initialize()
        {
            // Files live under the persistent data path, which needs no mounting here.
            _initialized = true;
            return default;
        }

        /// <summary>
        /// The data saved under name, after its OnAfterDeserialize; null when nothing is saved.
        /// </summary>
        public async UniTask<T> Load<T>(string name) where T : class, ISaveData
        {
            await UniTask.WaitUntil(() => _initialized);
            var path = FilePath(name);
            if (!ES3.FileExists(path) || !ES3.KeyExists(name, path))
            {
                return null;
            }
            var data = ES3.Load<T>(name, path);
            data.OnAfterDeserialize();
            return data;
        }

        public void Delete(string name)
        {
            ES3.DeleteFile(FilePath(name));
        }

        private static string FilePath(string name)
        {
            return name + ".es3";
        }
    }
}
