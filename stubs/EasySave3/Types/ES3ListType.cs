// Part of the Easy Save 3 stand-in (the asset is not here): List<T> is a JSON array of its elements.
using System;
using System.Collections;
using ES3Internal;
using Newtonsoft.Json.Linq;

namespace ES3Types
{
    internal class ES3ListType : ES3Type
    {
        private ES3Type elementType;

        internal ES3ListType(Type type) : base(type)
        {
        }

        /// <summary>Looked up at first use, since a class may hold a list of itself.</summary>
        private ES3Type ElementType
        {
            get { return elementType ?? (elementType = ES3TypeMgr.GetOrCreateES3Type(type.GetGenericArguments()[0])); }
        }

        internal override void Write(object obj, ES3Writer writer)
        {
            var array = new JArray();
            foreach (var item in (IList)obj)
                array.Add(writer.Serialize(item, ElementType));
            writer.WritePrimitive(array);
        }

        internal override object Read<T>(ES3Reader reader)
        {
            var list = (IList)Activator.CreateInstance(type);
            foreach (var token in (JArray)reader.Current)
                list.Add(reader.ReadValue(token, ElementType));
            return list;
        }
    }
}
