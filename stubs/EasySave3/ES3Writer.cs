// Stand-in for Easy Save 3's ES3Writer (the asset is not here): only the members the game calls.
// It builds the JSON value of one key; ES3 writes the file.
using System;
using System.Collections.Generic;
using ES3Internal;
using ES3Types;
using Newtonsoft.Json.Linq;

public class ES3Writer
{
    /// <summary>The objects being written, innermost on top.</summary>
    private readonly Stack<JObject> objects = new Stack<JObject>();

    /// <summary>The value the last ES3Type.Write produced.</summary>
    private JToken written;

    internal ES3Writer()
    {
    }

    public void WriteProperty(string name, object value, ES3Type type)
    {
        objects.Peek()[name] = Serialize(value, type);
    }

    /// <summary>Writes the field called name of the object (its own or a base class's, any access).</summary>
    public void WritePrivateField(string name, object objectContainingField)
    {
        var field = ES3Reflection.GetField(objectContainingField.GetType(), name);
        if (field == null)
            throw new MissingMemberException("A private field named " + name + " does not exist in the type " + objectContainingField.GetType());
        WriteProperty(name, field.GetValue(objectContainingField), ES3TypeMgr.GetOrCreateES3Type(field.FieldType));
    }

    internal JToken Serialize(object value, ES3Type type)
    {
        if (value == null)
            return JValue.CreateNull();
        type.Write(value, this);
        var token = written;
        written = null;
        return token;
    }

    internal void WritePrimitive(JToken token)
    {
        written = token;
    }

    internal void StartObject()
    {
        objects.Push(new JObject());
    }

    internal void EndObject()
    {
        written = objects.Pop();
    }
}
