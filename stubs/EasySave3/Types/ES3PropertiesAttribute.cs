// Stand-in for Easy Save 3's ES3Types.ES3PropertiesAttribute (the asset is not here): it names the
// keys an ES3UserType writes, for Easy Save's editor; nothing here reads it.
using System;

namespace ES3Types
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ES3PropertiesAttribute : Attribute
    {
        public ES3PropertiesAttribute(params string[] members)
        {
        }
    }
}
