// Stand-in for Easy Save 3's ES3Types.ES3ComponentType (the asset is not here): only the members
// the game's ES3UserType_* classes use. A component is written as a JSON object of the properties
// WriteComponent writes; it is read onto a new GameObject.
using System;
using UnityEngine;

namespace ES3Types
{
    public abstract class ES3ComponentType : ES3Type
    {
        public ES3ComponentType(Type type) : base(type)
        {
        }

        protected abstract void WriteComponent(object obj, ES3Writer writer);

        protected abstract void ReadComponent<T>(ES3Reader reader, object obj);

        internal override void Write(object obj, ES3Writer writer)
        {
            writer.StartObject();
            WriteComponent(obj, writer);
            writer.EndObject();
        }

        internal override object Read<T>(ES3Reader reader)
        {
            var component = new GameObject().AddComponent(type);
            ReadComponent<T>(reader, component);
            return component;
        }
    }
}
