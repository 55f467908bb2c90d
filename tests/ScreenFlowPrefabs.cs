// Placeholder screen prefabs and scene managers for the screen-flow tests (the art is not shipped). An object holds
// its manager and a CanvasGroup; every serialized object field of the manager (and of the parts it is given) gets a
// child that carries what the screens read from such fields: a GameObject gets a CanvasGroup, a label and a button,
// a component field gets a child with that component, an input action reference an action; lists and arrays are
// empty, as the serializer leaves them.
using System;
using System.Collections.Generic;
using System.Reflection;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public static class ScreenFlowPrefabs
{
    // A prefab with the manager T, registered as an asset (out of the scene); set fields before it is used.
    public static T Prefab<T>(string name, Action<T> set = null) where T : Component
    {
        var manager = Build(name, set);
        AssetRegistry.Register("Assets/Test/" + name + ".prefab", manager.gameObject);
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

    // The scene's managers that MainScene leaves out, made before it so that Ins finds them: the event system, the
    // utility manager's pointer and boards, the shortcut prompts, the controller icon sets (with their input
    // actions) that the button prompts read, and the vibration settings that sound effects read.
    public static void SceneManagers()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        SceneObject<UtilityManager>();
        var icon = Prefab<ShortCutIconManager>("ShortCutIcon");
        SceneObject<CALBETEC.UI.ShortCutUIManager>(m => MainScene.Set(m, "_shortCutIconPrefab", icon.gameObject));
        foreach (var set in new[] { "Icons_PS4", "Icons_PS5", "Icons_Switch", "Icons_Xbox" })
            AssetRegistry.Register(set, MainScene.Asset<Controller.GamePadObject>());
        AssetRegistry.Register("Icons_Keyboard", MainScene.Asset<Controller.KeyboardObject>());
        SceneObject<GameControllerIconsManager>(m => MainScene.Set(m, "_inputActionAsset", ScriptableObject.CreateInstance<InputActionAsset>()))
            .Load().Forget();
        SceneObject<Common.VibrationManager>(m => MainScene.Set(m, "_setting", ScriptableObject.CreateInstance<NoVibrations>()));
    }

    // The vibration settings as their asset file holds them with no entries: the (empty) list is there before
    // OnEnable reads it, as when Unity loads the file (MainScene.Asset fills its fields only after OnEnable).
    class NoVibrations : Common.VibrationSetting
    {
        public NoVibrations()
        {
            var list = typeof(Common.VibrationSetting).GetField("_settingMetaData", BindingFlags.Instance | BindingFlags.NonPublic);
            list.SetValue(this, Array.CreateInstance(list.FieldType.GetElementType(), 0));
        }
    }

    // The placeholder child made for a field, by a path of field names ("_optionList/_content").
    public static GameObject Part(Component owner, string path)
    {
        var t = owner.transform;
        foreach (var name in path.Split('/'))
            for (int i = 0; ; i++)
                if (t.GetChild(i).name == name) { t = t.GetChild(i); break; }
        return t.gameObject;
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
                if (t == typeof(GameObject)) info.SetValue(owner, Element(info.Name, owner.transform));
                else if (t == typeof(Transform)) info.SetValue(owner, Element(info.Name, owner.transform).transform);
                else if (t == typeof(Selectable)) info.SetValue(owner, Element(info.Name, owner.transform).GetComponent<Button>());
                else if (t == typeof(InputActionReference)) info.SetValue(owner, InputActionReference.Create(new InputAction(info.Name)));
                else if (t.IsArray) info.SetValue(owner, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) info.SetValue(owner, Activator.CreateInstance(t));
                else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && depth < 4)
                {
                    var go = Element(info.Name, owner.transform);
                    var part = Array.Find(go.GetComponents<Component>(), t.IsInstanceOfType)
                        ?? (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(t).Invoke(go, null);
                    Wire(part, depth + 1);
                    info.SetValue(owner, part);
                }
            }
    }

    static GameObject Element(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.AddComponent<CanvasGroup>();
        go.AddComponent<TextMeshProUGUI>();
        go.AddComponent<Button>();
        go.AddComponent<CustomButton>();
        return go;
    }
}
