// Stand-in for Easy Save 3's ES3Types.ES3Type_enum (the asset is not here): only the members the
// game calls. An enum is stored as its number. Instance serves every enum: it writes the value's
// own enum, and reads the enum that Read<T> names.
using System;
using Newtonsoft.Json.Linq;

namespace ES3Types
{
    public class ES3Type_enum : ES3Type
    {
        public static ES3Type Instance;

        internal ES3Type_enum(Type type) : base(type)
        {
            if (type == typeof(Enum))
                Instance = this;
        }

        internal override void Write(object obj, ES3Writer writer)
        {
            writer.WritePrimitive(new JValue(Convert.ToInt64(obj)));
        }

        internal override object Read<T>(ES3Reader reader)
        {
            var enumType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (!enumType.IsEnum)
                enumType = type;
            return Enum.ToObject(enumType, reader.Current.Value<long>());
        }
    }
}
