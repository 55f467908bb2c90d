// Stand-in for Unity's UnityEngine.SceneManagement and UnityEngine.AsyncOperation (the engine is not here).
// Scenes are not written here: the host names a scene and gives the builder of its content, which a load of that
// name runs (any other scene loads empty); loads and unloads complete on FrameLoop.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        readonly Action _onDone;
        bool _allowSceneActivation = true;
        Action<AsyncOperation> _completed;

        internal AsyncOperation(Action onDone) { _onDone = onDone; }

        public bool isDone { get; private set; }
        public float progress { get; private set; }
        public bool allowSceneActivation
        {
            get { return _allowSceneActivation; }
            set { _allowSceneActivation = value; }
        }
        // A handler added after completion runs at once, as in Unity.
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else _completed += value; }
            remove { _completed -= value; }
        }

        // One frame of loading: done on the first frame that allows activation, else held at 0.9.
        internal void Tick()
        {
            if (isDone) return;
            if (!_allowSceneActivation) { progress = 0.9f; return; }
            _onDone?.Invoke();
            progress = 1f;
            isDone = true;
            _completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        public string name;
        public bool isLoaded;
        public SceneData(string name) { this.name = name; }
    }

    public struct Scene
    {
        readonly SceneData _data;
        internal Scene(SceneData data) { _data = data; }
        public string name { get { return _data?.name; } }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly List<SceneData> _loaded = new List<SceneData>();
        static readonly Dictionary<string, Action> _contents = new Dictionary<string, Action>();
        internal static SceneData ActiveSceneData;
        internal static SceneData DontDestroyOnLoadScene = new SceneData("DontDestroyOnLoad") { isLoaded = true };

        static SceneManager() { ResetScenes(); }

        // The host starts in one empty, unnamed scene, as an unsaved scene in Unity.
        internal static void ResetScenes()
        {
            _loaded.Clear();
            _contents.Clear();
            ActiveSceneData = new SceneData("") { isLoaded = true };
            _loaded.Add(ActiveSceneData);
            DontDestroyOnLoadScene = new SceneData("DontDestroyOnLoad") { isLoaded = true };
        }

        public static Scene GetActiveScene() { return new Scene(ActiveSceneData); }

        // Host side: the active scene is the scene named name, whose content content builds (as Unity reads a scene's
        // file), so that loading that name builds it again.
        public static void SetActiveSceneContent(string name, Action content)
        {
            ActiveSceneData.name = name;
            _contents[name] = content;
        }

        // As in Unity, the load happens on the next frame.
        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation(() =>
            {
                if (mode == LoadSceneMode.Single)
                    foreach (var s in _loaded.ToArray()) Unload(s);
                var scene = new SceneData(sceneName) { isLoaded = true };
                _loaded.Add(scene);
                if (mode == LoadSceneMode.Single) ActiveSceneData = scene;
                if (_contents.TryGetValue(sceneName, out var content)) content();
            });
            FrameLoop.AddOperation(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var scene = _loaded.Find(s => s.name == sceneName);
            if (scene == null) throw new ArgumentException("Scene to unload is invalid");
            var op = new AsyncOperation(() => Unload(scene));
            FrameLoop.AddOperation(op);
            return op;
        }

        static void Unload(SceneData scene)
        {
            foreach (var go in FrameLoop.SceneObjects())
                if (go._scene == scene && go.transform._parent == null) FrameLoop.DestroyNow(go);
            scene.isLoaded = false;
            _loaded.Remove(scene);
            if (ActiveSceneData == scene && _loaded.Count > 0) ActiveSceneData = _loaded[0];
        }
    }
}
