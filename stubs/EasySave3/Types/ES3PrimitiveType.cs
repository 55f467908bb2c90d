// Part of the Easy Save 3 stand-in (the asset is not here): the primitives that have no ES3Type_*
// of their own here (long, double, byte, char...) are plain JSON values.
using System;
using Newtonsoft.Json.Linq;

namespace ES3Types
{
    internal class ES3PrimitiveType : ES3Type
    {
        internal ES3PrimitiveType(Type type) : base(type)
        {
        }

        internal override void Write(object obj, ES3Writer writer)
        {
            writer.WritePrimitive(new JValue(obj));
        }

        internal override object Read<T>(ES3Reader reader)
        {
            return reader.Current.ToObject(type);
        }
    }
}
