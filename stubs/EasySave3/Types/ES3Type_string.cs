// Stand-in for Easy Save 3's ES3Types.ES3Type_string (the asset is not here): only the members the
// game calls. A string is a plain JSON value.
using Newtonsoft.Json.Linq;

namespace ES3Types
{
    public class ES3Type_string : ES3Type
    {
        public static ES3Type Instance;

        internal ES3Type_string() : base(typeof(string))
        {
            Instance = this;
        }

        internal override void Write(object obj, ES3Writer writer)
        {
            writer.WritePrimitive(new JValue((string)obj));
        }

        internal override object Read<T>(ES3Reader reader)
        {
            return reader.Current.Value<string>();
        }
    }
}
