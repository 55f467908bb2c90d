// Placeholder prefabs and scene objects of the main scene (the art is not shipped). An object holds its manager and a
// CanvasGroup; every serialized object field of the manager (and of the parts it is given) gets a child that carries
// what the screens read from such fields: a GameObject gets a CanvasGroup, a label and a button, a component field
// gets a child with that component, an input action reference an action; a field named for a prefab gets a
// placeholder asset instead of a child; lists and arrays are empty, as the serializer leaves them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CALBETEC.UI;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public static class ScenePrefabs
{
    // A prefab with the manager T, registered as an asset (out of the scene); set fields before it is used.
    public static T Prefab<T>(string name, Action<T> set = null) where T : Component
    {
        var manager = Build(name, set);
        AssetRegistry.Register("Assets/Resource/Prefab/" + name + ".prefab", manager.gameObject);
        manager.gameObject.SetActive(true);
        return manager;
    }

    // Adds the manager T to a placeholder child, its fields filled the same way.
    public static T Attach<T>(GameObject go) where T : Component
    {
        var part = go.AddComponent<T>();
        Wire(part, 1);
        return part;
    }

    // A scene object with the manager T, its fields filled the same way before it wakes.
    public static T SceneObject<T>(Action<T> set = null) where T : Component
    {
        var manager = Build(typeof(T).Name, set);
        manager.gameObject.SetActive(true);
        return manager;
    }

    // The placeholder child or prefab made for a field, by a path of field names ("_optionList/_content").
    public static GameObject Part(Component owner, string path)
    {
        var t = owner.transform;
        foreach (var name in path.Split('/'))
            t = t.Find(name) ?? Array.ConvertAll(t.GetComponents<Component>(), c => c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(c))
                .OfType<UnityEngine.Object>().Select(o => o is GameObject go ? go.transform : ((Component)o).transform).First();
        return t.gameObject;
    }

    // The component T on each named placeholder part (or placeholder prefab) of owner.
    public static void Add<T>(Component owner, params string[] parts) where T : Component
    {
        foreach (var part in parts) Part(owner, part).AddComponent<T>();
    }

    // A button prompt of the given type on a button part, pressing that part's own button (the prompt's own
    // placeholder button is dropped).
    public static T Indicator<T>(GameObject button) where T : ButtonIndicatorControllerBase => (T)Indicator(button, typeof(T));

    public static ButtonIndicatorControllerBase Indicator(GameObject button, Type type)
    {
        var prompt = (ButtonIndicatorControllerBase)Array.Find(button.GetComponents<Component>(), type.IsInstanceOfType)
            ?? (ButtonIndicatorControllerBase)typeof(ScenePrefabs).GetMethod("Attach").MakeGenericMethod(type).Invoke(null, new object[] { button });
        var stray = prompt.transform.Find("_button");
        if (stray != null) UnityEngine.Object.DestroyImmediate(stray.gameObject);
        MainScene.Set(prompt, "_button", button.GetComponent<Button>());
        return prompt;
    }

    static T Build<T>(string name, Action<T> set) where T : Component
    {
        var root = new GameObject(name);
        root.SetActive(false);
        root.AddComponent<RectTransform>();
        root.AddComponent<CanvasGroup>();
        var manager = root.AddComponent<T>();
        Wire(manager, 0);
        set?.Invoke(manager);
        return manager;
    }

    static void Wire(Component owner, int depth)
    {
        for (var type = owner.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            foreach (var info in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!(info.IsPublic || info.IsDefined(typeof(SerializeField))) || info.IsInitOnly || info.GetValue(owner) != null) continue;
                var t = info.FieldType;
                var parent = info.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 ? null : owner.transform;
                if (t == typeof(GameObject)) info.SetValue(owner, Asset(Element(info.Name, parent)));
                else if (t == typeof(Transform)) info.SetValue(owner, Element(info.Name, owner.transform).transform);
                else if (t == typeof(Selectable)) info.SetValue(owner, Element(info.Name, owner.transform).GetComponent<Button>());
                else if (t == typeof(InputActionReference)) info.SetValue(owner, InputActionReference.Create(new InputAction(info.Name)));
                else if (t.IsArray) info.SetValue(owner, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) info.SetValue(owner, Activator.CreateInstance(t));
                else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && depth < 4)
                {
                    var go = Element(info.Name, parent);
                    var part = Array.Find(go.GetComponents<Component>(), t.IsInstanceOfType)
                        ?? (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(t).Invoke(go, null);
                    Wire(part, depth + 1);
                    info.SetValue(owner, part);
                    Asset(go);
                }
            }
    }

    // A part with no parent is a prefab: registered as an asset, out of the scene.
    static GameObject Asset(GameObject go)
    {
        if (go.transform.parent != null) return go;
        AssetRegistry.Register("Assets/Resource/Prefab/" + go.name + ".prefab", go);
        go.SetActive(true);
        return go;
    }

    static GameObject Element(string name, Transform parent)
    {
        var go = new GameObject(name);
        if (parent == null) go.SetActive(false);
        go.transform.SetParent(parent);
        go.AddComponent<CanvasGroup>();
        go.AddComponent<TextMeshProUGUI>();
        go.AddComponent<Button>();
        go.AddComponent<CustomButton>();
        return go;
    }
}
