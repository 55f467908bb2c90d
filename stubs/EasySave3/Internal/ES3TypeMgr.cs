// Stand-in for Easy Save 3's ES3Internal.ES3TypeMgr (the asset is not here): only the members the
// game calls. It knows the built-in ES3Types, the project's own ES3UserType_* classes (made once
// here, as Easy Save does; each registers itself through its base constructor), and makes the
// rest on first use: enums, other primitives, arrays, lists, engine objects (not stored), and
// fields by reflection for classes and structs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ES3Types;

namespace ES3Internal
{
    public static class ES3TypeMgr
    {
        private static Dictionary<Type, ES3Type> types;
        private static bool initialised;

        public static ES3Type GetOrCreateES3Type(Type type, bool throwException = true)
        {
            Init();
            if (types.TryGetValue(type, out var es3Type))
                return es3Type;

            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
                return GetOrCreateES3Type(underlying, throwException);
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
                return new ES3UnityObjectType(type);
            if (type.IsEnum)
                return new ES3Type_enum(type);
            if (type.IsPrimitive || type == typeof(decimal))
                return new ES3PrimitiveType(type);
            if (type.IsArray && type.GetArrayRank() == 1)
                return new ES3ArrayType(type);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return new ES3ListType(type);
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsPointer || type.IsArray)
            {
                if (throwException)
                    throw new NotSupportedException("Easy Save cannot serialise the type " + type);
                return null;
            }
            return new ES3ReflectedType(type);
        }

        /// <summary>Called by every ES3Type's constructor: the last one made for a type is used.</summary>
        internal static void Add(Type type, ES3Type es3Type)
        {
            if (types == null)
                types = new Dictionary<Type, ES3Type>();
            types[type] = es3Type;
        }

        internal static void Init()
        {
            if (initialised)
                return;
            initialised = true;
            if (types == null)
                types = new Dictionary<Type, ES3Type>();

            new ES3Type_int();
            new ES3Type_bool();
            new ES3Type_float();
            new ES3Type_string();
            new ES3Type_DateTime();
            new ES3Type_enum(typeof(Enum));

            // The project's ES3UserType_* classes; array types last, since they take their element
            // type's Instance when they are made.
            var stubs = typeof(ES3Type).Assembly;
            var userTypes = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a != stubs && a.GetReferencedAssemblies().Any(n => n.Name == stubs.GetName().Name))
                .SelectMany(LoadableTypes)
                .Where(t => typeof(ES3Type).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(t => typeof(ES3ArrayType).IsAssignableFrom(t) ? 1 : 0)
                .ToList();
            foreach (var userType in userTypes)
                Activator.CreateInstance(userType);
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
