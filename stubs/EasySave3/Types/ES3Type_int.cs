// Stand-in for Easy Save 3's ES3Types.ES3Type_int (the asset is not here): only the members the
// game calls. A int is a plain JSON value.
using Newtonsoft.Json.Linq;

namespace ES3Types
{
    public class ES3Type_int : ES3Type
    {
        public static ES3Type Instance;

        internal ES3Type_int() : base(typeof(int))
        {
            Instance = this;
        }

        internal override void Write(object obj, ES3Writer writer)
        {
            writer.WritePrimitive(new JValue((int)obj));
        }

        internal override object Read<T>(ES3Reader reader)
        {
            return reader.Current.Value<int>();
        }
    }
}
