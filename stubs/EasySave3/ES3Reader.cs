// Stand-in for Easy Save 3's ES3Reader (the asset is not here): only the members the game calls.
// It reads the JSON value of one key; the value being read is the current one.
using System;
using System.Collections.Generic;
using System.Linq;
using ES3Internal;
using ES3Types;
using Newtonsoft.Json.Linq;

public class ES3Reader
{
    private JToken current;

    internal ES3Reader(JToken token)
    {
        current = token;
    }

    /// <summary>The value being read.</summary>
    internal JToken Current
    {
        get { return current; }
    }

    /// <summary>
    /// The names of the current object's properties, in file order. While a name is being
    /// handled, its value is the current one, so Read reads it.
    /// </summary>
    public IEnumerable<string> Properties
    {
        get
        {
            var obj = (JObject)current;
            foreach (var property in obj.Properties().ToList())
            {
                current = property.Value;
                yield return property.Name;
            }
            current = obj;
        }
    }

    public T Read<T>()
    {
        return Read<T>(ES3TypeMgr.GetOrCreateES3Type(typeof(T)));
    }

    public T Read<T>(ES3Type type)
    {
        if (current.Type == JTokenType.Null)
            return default(T);
        return (T)type.Read<T>(this);
    }

    /// <summary>
    /// Passes over the current value. The values are already parsed, and Properties moves to the
    /// next name by itself, so there is nothing to consume.
    /// </summary>
    public void Skip()
    {
    }

    /// <summary>Sets the field called name of the object (its own or a base class's, any access) and returns the object.</summary>
    public object SetPrivateField(string name, object value, object objectContainingField)
    {
        var field = ES3Reflection.GetField(objectContainingField.GetType(), name);
        if (field == null)
            throw new MissingMemberException("A private field named " + name + " does not exist in the type " + objectContainingField.GetType());
        field.SetValue(objectContainingField, value);
        return objectContainingField;
    }

    /// <summary>Reads token through type, as a value of the type's own type.</summary>
    internal object ReadValue(JToken token, ES3Type type)
    {
        if (token.Type == JTokenType.Null)
            return null;
        var saved = current;
        current = token;
        try
        {
            return type.Read<object>(this);
        }
        finally
        {
            current = saved;
        }
    }
}
