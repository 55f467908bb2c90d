// Part of the Easy Save 3 stand-in (the asset is not here): a class or struct with no ES3UserType is
// a JSON object of the fields Unity would serialise, each through the ES3Type of its field type.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using ES3Internal;

namespace ES3Types
{
    internal class ES3ReflectedType : ES3Type
    {
        private readonly List<FieldInfo> fields;

        internal ES3ReflectedType(Type type) : base(type)
        {
            fields = ES3Reflection.GetSerializableFields(type);
        }

        internal override void Write(object obj, ES3Writer writer)
        {
            writer.StartObject();
            foreach (var field in fields)
                writer.WriteProperty(field.Name, field.GetValue(obj), ES3TypeMgr.GetOrCreateES3Type(field.FieldType));
            writer.EndObject();
        }

        internal override object Read<T>(ES3Reader reader)
        {
            // A struct or a class with a parameterless constructor is made by it, so field
            // initialisers run; any other class is made without one.
            object instance = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : FormatterServices.GetUninitializedObject(type);
            foreach (var name in reader.Properties)
            {
                var field = fields.Find(f => f.Name == name);
                if (field == null)
                {
                    reader.Skip();
                    continue;
                }
                field.SetValue(instance, reader.ReadValue(reader.Current, ES3TypeMgr.GetOrCreateES3Type(field.FieldType)));
            }
            return instance;
        }
    }
}
