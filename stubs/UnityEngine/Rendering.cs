// Stand-in for Unity's rendering, animation and particle components (the engine is not here): nothing is drawn,
// so they are plain fields and no-ops, but for the Animator's clips and their animation events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public bool flipX { get; set; }
    }

    public sealed class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public sealed class ParticleSystemRenderer : Renderer { }

    public sealed class ParticleSystem : Component
    {
        public struct MainModule
        {
            readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public bool loop { get { return _ps._loop; } set { _ps._loop = value; } }
        }

        internal bool _loop = true;
        public MainModule main { get { return new MainModule(this); } }
        public void Play() { }
        public void Stop() { }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
    }

    public enum LightType { Point = 2 }
    public enum LightRenderMode { ForcePixel = 1 }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public LightRenderMode renderMode { get; set; }
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public enum AnimatorControllerParameterType { Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    // A trigger that names one of the controller's states (a clip of that name) starts it at the next animation
    // update, after Update and coroutines, and the clip plays over the frame loop's time: each of its events, as the
    // time passes it, calls that method on the object's scripts (as SendMessage does), and at its end the state is
    // left. Other triggers are only remembered until reset; nothing is drawn.
    public sealed class Animator : Behaviour
    {
        readonly HashSet<string> _triggers = new HashSet<string>();
        [NonSerialized] AnimationClip _clip;
        [NonSerialized] float _time;
        [NonSerialized] bool _ticking;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool keepAnimatorStateOnDisable { get; set; }
        public AnimatorControllerParameter[] parameters { get { return new AnimatorControllerParameter[0]; } }

        public void SetTrigger(string name)
        {
            _triggers.Add(name);
            if (!_ticking) { _ticking = true; FrameLoop.Add(Tick); }
        }
        public void ResetTrigger(string name) { _triggers.Remove(name); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

        // Evaluates the animator by deltaTime: a triggered state starts, the clip's time moves on and its events are sent.
        public void Update(float deltaTime)
        {
            var from = _time;
            var next = Array.Find(States(), c => _triggers.Contains(c.name));
            if (next != null) { _triggers.Remove(next.name); _clip = next; _time = 0f; from = -1f; }
            var clip = _clip;
            if (clip == null) return;
            _time += deltaTime;
            foreach (var e in clip.events)
                if (e.time > from && e.time <= _time && clip == _clip) Send(e.functionName);
            if (clip == _clip && _time >= clip.length) _clip = null;
        }

        bool Tick()
        {
            if (_destroyed) return _ticking = false;
            if (isActiveAndEnabled) Update(Time.deltaTime);
            return _ticking = _clip != null || Array.Exists(States(), c => _triggers.Contains(c.name));
        }

        AnimationClip[] States() { return runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0]; }

        void Send(string method)
        {
            var received = false;
            foreach (var script in gameObject.GetComponents<MonoBehaviour>())
            {
                var target = MonoBehaviour.Find(script.GetType(), method);
                if (target == null) continue;
                received = true;
                script.Call(target);
            }
            if (!received) Debug.LogError("AnimationEvent '" + method + "' has no receiver.");
        }
    }
}

namespace UnityEngine.Rendering
{
    public sealed class VolumeProfile : ScriptableObject { }

    public class Volume : MonoBehaviour
    {
        public VolumeProfile profile { get; set; }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class UniversalAdditionalCameraData : MonoBehaviour
    {
        public bool renderPostProcessing { get; set; }
    }

    public static class CameraExtensions
    {
        // As URP does: the camera's additional data component, added when missing.
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            return camera.gameObject.GetComponent<UniversalAdditionalCameraData>() ?? camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
        }
    }

    public class Light2D : MonoBehaviour
    {
        public enum LightType { Point = 3 }
        public LightType lightType { get; set; } = LightType.Point;
    }
}
