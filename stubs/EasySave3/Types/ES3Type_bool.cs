// Stand-in for Easy Save 3's ES3Types.ES3Type_bool (the asset is not here): only the members the
// game calls. A bool is a plain JSON value.
using Newtonsoft.Json.Linq;

namespace ES3Types
{
    public class ES3Type_bool : ES3Type
    {
        public static ES3Type Instance;

        internal ES3Type_bool() : base(typeof(bool))
        {
            Instance = this;
        }

        internal override void Write(object obj, ES3Writer writer)
        {
            writer.WritePrimitive(new JValue((bool)obj));
        }

        internal override object Read<T>(ES3Reader reader)
        {
            return reader.Current.Value<bool>();
        }
    }
}
