// Part of the Easy Save 3 stand-in (the asset is not here): the reflection its types use.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ES3Internal
{
    internal static class ES3Reflection
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The instance field called name, declared by type or a base class, of any access; null if none.</summary>
        internal static FieldInfo GetField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var field = t.GetField(name, InstanceFields);
                if (field != null)
                    return field;
            }
            return null;
        }

        /// <summary>
        /// The fields Unity would serialise: public or [SerializeField], not [NonSerialized], not
        /// readonly, base classes first.
        /// </summary>
        internal static List<FieldInfo> GetSerializableFields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                chain.Insert(0, t);
            var fields = new List<FieldInfo>();
            foreach (var t in chain)
            {
                foreach (var field in t.GetFields(InstanceFields))
                {
                    if (!(field.IsPublic || field.IsDefined(typeof(UnityEngine.SerializeField), true)))
                        continue;
                    if (field.IsNotSerialized || field.IsInitOnly)
                        continue;
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                        continue;
                    fields.Add(field);
                }
            }
            return fields;
        }
    }
}
