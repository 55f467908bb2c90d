// Stand-in for Easy Save 3's ES3Types.ES3Type_DateTime (the asset is not here): only the members
// the game calls. A DateTime is stored as its ticks.
using System;
using Newtonsoft.Json.Linq;

namespace ES3Types
{
    public class ES3Type_DateTime : ES3Type
    {
        public static ES3Type Instance;

        internal ES3Type_DateTime() : base(typeof(DateTime))
        {
            Instance = this;
        }

        internal override void Write(object obj, ES3Writer writer)
        {
            writer.WritePrimitive(new JValue(((DateTime)obj).Ticks));
        }

        internal override object Read<T>(ES3Reader reader)
        {
            return new DateTime(reader.Current.Value<long>());
        }
    }
}
