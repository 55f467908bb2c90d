// Stand-in for Easy Save 3's ES3Types.ES3Type (the asset is not here): only the members the game
// calls. An ES3Type writes and reads the values of one type.
using System;
using ES3Internal;

namespace ES3Types
{
    public abstract class ES3Type
    {
        internal readonly Type type;

        /// <summary>Set by the project's ES3UserType_* classes.</summary>
        public int priority = 0;

        protected ES3Type(Type type)
        {
            this.type = type;
            ES3TypeMgr.Add(type, this);
        }

        internal abstract void Write(object obj, ES3Writer writer);

        /// <summary>Reads the reader's current value (never null: ES3Reader handles null).</summary>
        internal abstract object Read<T>(ES3Reader reader);
    }
}
