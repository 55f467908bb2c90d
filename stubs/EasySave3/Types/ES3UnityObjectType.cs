// Part of the Easy Save 3 stand-in (the asset is not here): an engine object (UnityEngine.Object)
// that has no ES3UserType is a reference, and this stand-in has no reference manager to store
// references by: it is written as null and read as null.
using System;
using Newtonsoft.Json.Linq;

namespace ES3Types
{
    internal class ES3UnityObjectType : ES3Type
    {
        internal ES3UnityObjectType(Type type) : base(type)
        {
        }

        internal override void Write(object obj, ES3Writer writer)
        {
            writer.WritePrimitive(JValue.CreateNull());
        }

        internal override object Read<T>(ES3Reader reader)
        {
            return null;
        }
    }
}
