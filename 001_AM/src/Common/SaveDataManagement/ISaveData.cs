namespace Common.SaveDataManagement
{
    /// <summary>
    /// Data kept by SaveDataManager, told when it has just been loaded and before it is saved.
    /// </summary>
    public interface ISaveData
    {
        void OnAfterDeserialize();

        void OnBeforeSerialize();
    }
}
