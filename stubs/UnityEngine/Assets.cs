// Stand-in for Unity's asset types and UnityEngine.Resources (the engine is not here), and the host's AssetRegistry
// that holds what Resources.Load and Addressables return.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class AssetRegistry
    {
        static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        // A GameObject registered here is a prefab: it leaves the scene and is neither updated nor found.
        public static void Register(string key, Object asset)
        {
            if (asset is GameObject go) FrameLoop.MarkAsset(go);
            _assets[key] = asset;
        }
        public static T Get<T>(string key) where T : Object { return Find(key) as T; }
        public static void Clear() { _assets.Clear(); }

        internal static Object Find(string key)
        {
            return key != null && _assets.TryGetValue(key, out var a) && a ? a : null;
        }

        // For art, sound and font types of the engine and the libraries: a blank asset named after the key,
        // made once per key. Game data, prefabs and components have none.
        internal static object Placeholder(Type type, string key)
        {
            if (type.Assembly != typeof(Object).Assembly || !typeof(Object).IsAssignableFrom(type) || type.IsAbstract
                || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
                return null;
            var asset = (Object)Object.CreateInstanceOf(type);
            asset.name = key;
            _assets[key] = asset;
            return asset;
        }
    }

    public static class Resources
    {
        // Unity returns null for a path it does not hold.
        public static T Load<T>(string path) where T : Object { return AssetRegistry.Find(path) as T; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        internal static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)CreateInstanceOf(type);
            so.CallCreated();
            return so;
        }

        // Unity sends Awake and OnEnable to a ScriptableObject when it is created.
        internal void CallCreated()
        {
            foreach (var n in new[] { "Awake", "OnEnable" })
                for (var t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    var mi = t.GetMethod(n, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (mi == null) continue;
                    try { mi.Invoke(this, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                    break;
                }
        }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
    }

    public class Material : Object { }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    // A clip's event: at time (seconds into the clip), the method functionName of the animated object's scripts.
    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
    }

    // A controller's states are its clips, each started by the trigger of the clip's name.
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
}
