// Stand-in for Easy Save 3's ES3Types.ES3ObjectType (the asset is not here): only the members the
// game's ES3UserType_* classes use. The value is a JSON object of the properties WriteObject writes.
using System;

namespace ES3Types
{
    public abstract class ES3ObjectType : ES3Type
    {
        public ES3ObjectType(Type type) : base(type)
        {
        }

        protected abstract void WriteObject(object obj, ES3Writer writer);

        /// <summary>Makes an instance and reads into it.</summary>
        protected abstract object ReadObject<T>(ES3Reader reader);

        /// <summary>Reads into an existing instance.</summary>
        protected virtual void ReadObject<T>(ES3Reader reader, object obj)
        {
            throw new NotSupportedException("Reading into an existing instance is not supported for the type " + type);
        }

        internal override void Write(object obj, ES3Writer writer)
        {
            writer.StartObject();
            WriteObject(obj, writer);
            writer.EndObject();
        }

        internal override object Read<T>(ES3Reader reader)
        {
            return ReadObject<T>(reader);
        }
    }
}
