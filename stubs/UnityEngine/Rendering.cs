// Stand-in for Unity's rendering, animation and particle components (the engine is not here): nothing is drawn,
// so they are plain fields and no-ops.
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

    // No animation runs: triggers are only remembered until reset.
    public sealed class Animator : Behaviour
    {
        readonly HashSet<string> _triggers = new HashSet<string>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool keepAnimatorStateOnDisable { get; set; }
        public AnimatorControllerParameter[] parameters { get { return new AnimatorControllerParameter[0]; } }

        public void SetTrigger(string name) { _triggers.Add(name); }
        public void ResetTrigger(string name) { _triggers.Remove(name); }
        public void Update(float deltaTime) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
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

    public static class CameraExtension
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
