/*
 * Makes a deep copy of any value by round-tripping it through System.Text.Json serialization.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Text.Json;

namespace SerializeBasic
{
    public class StaticUtilityManager
    {
        public static T JsonSerializerClone<T>(T src)
        {
            return JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(src));
        }
    }
}
