// Stand-in for Unity's serialization as Instantiate uses it (the Unity engine is not here): the
// fields Unity would serialize are copied into the clone, references into the copied hierarchy
// are pointed at the clone's own objects, and arrays, lists and [Serializable] objects are copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class ObjectCopier
    {
        private static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(from.GetType()))
            {
                field.SetValue(to, CopyValue(field.GetValue(from), map));
            }
        }

        /// <summary>The fields Unity serializes: for the stand-in's own types all but [NonSerialized]; for the game's types the public ones.</summary>
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out List<FieldInfo> cached))
            {
                return cached;
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized || field.IsInitOnly && !engineType)
                    {
                        continue;
                    }
                    // Private fields marked [SerializeField] on the game's types are not picked
                    // here, unlike Unity, which serializes them; only public fields of a
                    // serializable type are copied or initialized.
                    if (engineType || (field.IsPublic) && IsSerializable(field.FieldType))
                    {
                        fields.Add(field);
                    }
                }
            }
            fieldCache[type] = fields;
            return fields;
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsArray)
            {
                return IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || type.Assembly == typeof(Object).Assembly || type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>Unity never leaves a serialized field null: strings start empty, arrays and lists empty, [Serializable] objects made.</summary>
        internal static void InitializeSerializedFields(object target, int depth = 0)
        {
            if (depth > 7)
            {
                return;
            }
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                if (field.DeclaringType.Assembly == typeof(Object).Assembly || field.GetValue(target) != null)
                {
                    continue;
                }
                Type type = field.FieldType;
                if (type == typeof(string))
                {
                    field.SetValue(target, "");
                }
                else if (type.IsArray)
                {
                    field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) || type.IsClass && !typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    object value = Activator.CreateInstance(type, true);
                    field.SetValue(target, value);
                    if (!(value is IList))
                    {
                        InitializeSerializedFields(value, depth + 1);
                    }
                }
            }
        }

        internal static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object obj)
            {
                return map != null && map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map));
                }
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && (type.Assembly != typeof(Object).Assembly || !type.IsValueType))
            {
                // The copy keeps the value's runtime type and copies every instance field, private
                // and [NonSerialized] ones included; Unity, without [SerializeReference], writes
                // only the serialized fields and only as the field's declared type, so a derived
                // object turns into the base type.
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        field.SetValue(copy, CopyValue(field.GetValue(value), map));
                    }
                }
                return copy;
            }
            return value;
        }
    }
}
