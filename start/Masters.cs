// The masters' entries, read from the data files that ship with the program into the master assets, as Unity
// loads the asset files: one JSON file per master under Data/, named after GameManager's field, holding the
// fields as the master serializes them (enum values by name). A field the file leaves out is filled as Unity's
// serializer fills it (MainScene.Filled); sprites, sounds and prefabs are not shipped and stay null. An effect an
// entry names (a GameObject field holding a string, e.g. "FX": "FX") is the one blank effect prefab. The string
// tables ship beside them, one file per language under Data/Strings named after its locale, each table's entries by key.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UnityEngine.Localization.Tables;

public static class Masters
{
    public static readonly string Folder = Path.Combine(System.AppContext.BaseDirectory, "Data");

    public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
    {
        ContractResolver = new SerializedFields(),
        Converters = { new StringEnumConverter(), new Effect() },
        MissingMemberHandling = MissingMemberHandling.Error,
    };

    public static void Load(GameManager game)
    {
        foreach (var field in typeof(GameManager).GetFields())
            if (typeof(ScriptableObject).IsAssignableFrom(field.FieldType))
                Load(game, field.Name);
        Strings();
    }

    // One master's shipped entries, added to its asset (GameManager's field of that name).
    public static void Load(GameManager game, string master)
    {
        var file = Path.Combine(Folder, master + ".json");
        if (File.Exists(file))
            JsonConvert.PopulateObject(File.ReadAllText(file), typeof(GameManager).GetField(master).GetValue(game), Settings);
    }

    // A string table per table and locale ("INPUT_JAPANESE"), made once: assets outlive the scene.
    static void Strings()
    {
        foreach (var file in Directory.GetFiles(Path.Combine(Folder, "Strings"), "*.json"))
            foreach (var table in JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file)))
            {
                var key = table.Key + "_" + Path.GetFileNameWithoutExtension(file);
                if (AssetRegistry.Get<StringTable>(key) != null) continue;
                var asset = ScriptableObject.CreateInstance<StringTable>();
                asset.name = key;
                foreach (var entry in table.Value) asset.AddEntry(entry.Key, entry.Value);
                AssetRegistry.Register(key, asset);
            }
    }

    // The blank effect prefab (a ParticleSystem, which the battle plays) for every effect an entry names.
    class Effect : JsonConverter<GameObject>
    {
        public override GameObject ReadJson(JsonReader reader, System.Type type, GameObject existing, bool hasExisting, JsonSerializer serializer) =>
            AssetRegistry.Get<GameObject>("Assets/Resource/Prefab/FX.prefab") ?? ScenePrefabs.Prefab<ParticleSystem>("FX").gameObject;

        public override void WriteJson(JsonWriter writer, GameObject value, JsonSerializer serializer) => throw new System.NotSupportedException();
    }

    // The fields Unity's serializer writes: public or [SerializeField], neither static, readonly nor [NonSerialized].
    class SerializedFields : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(System.Type type)
        {
            var fields = new List<MemberInfo>();
            for (var t = type; t != null && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)))));
            return fields;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            property.Readable = property.Writable = true;
            // A list the file holds replaces the asset's; a nested class is filled in place, as Unity does.
            if (typeof(System.Collections.IEnumerable).IsAssignableFrom(property.PropertyType) && property.PropertyType != typeof(string))
                property.ObjectCreationHandling = ObjectCreationHandling.Replace;
            return property;
        }

        protected override JsonObjectContract CreateObjectContract(System.Type type)
        {
            var contract = base.CreateObjectContract(type);
            contract.OnDeserializedCallbacks.Add((entry, context) => MainScene.Filled(entry));
            return contract;
        }
    }
}
