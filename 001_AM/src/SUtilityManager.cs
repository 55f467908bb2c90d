/*
 * Makes a deep copy by writing the object into an in-memory stream with DataContractSerializer and
 * reading it back as a new instance.
 */
using System.IO;
using System.Runtime.Serialization;

#region ユーティリティ
/// <summary>
/// System汎用クラス
/// </summary>
public static class SUtilityManager
{
    public static T DeepClone<T>(T obj)
    {
        using (var ms = new MemoryStream())
        {
            var formatter = new DataContractSerializer(typeof(T));
            formatter.WriteObject(ms, obj);
            ms.Position = 0;
            return (T)formatter.ReadObject(ms);
        }
    }
}
#endregion
