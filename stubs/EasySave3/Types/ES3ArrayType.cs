// Stand-in for Easy Save 3's ES3Types.ES3ArrayType (the asset is not here): only the members the
// game calls. A one-dimensional array is a JSON array of its elements.
using System;
using System.Collections.Generic;
using ES3Internal;
using Newtonsoft.Json.Linq;

namespace ES3Types
{
    public class ES3ArrayType : ES3Type
    {
        private ES3Type elementType;

        public ES3ArrayType(Type type, ES3Type elementType) : base(type)
        {
            this.elementType = elementType;
        }

        /// <summary>The element type is looked up at first use (it may be this array's element type's own field).</summary>
        internal ES3ArrayType(Type type) : base(type)
        {
        }

        private ES3Type ElementType
        {
            get { return elementType ?? (elementType = ES3TypeMgr.GetOrCreateES3Type(type.GetElementType())); }
        }

        internal override void Write(object obj, ES3Writer writer)
        {
            var array = new JArray();
            foreach (var item in (Array)obj)
                array.Add(writer.Serialize(item, ElementType));
            writer.WritePrimitive(array);
        }

        internal override object Read<T>(ES3Reader reader)
        {
            var tokens = (JArray)reader.Current;
            var array = Array.CreateInstance(type.GetElementType(), tokens.Count);
            for (int i = 0; i < tokens.Count; i++)
                array.SetValue(reader.ReadValue(tokens[i], ElementType), i);
            return array;
        }
    }
}
