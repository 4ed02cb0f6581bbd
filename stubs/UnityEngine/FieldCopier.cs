// Stands in for the Unity engine (plain, no rendering): the field copy that Instantiate does, following
// Unity's serialization rules in a plain form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Copies the serialized fields of one component to its clone: public and [SerializeField] fields of
    /// project classes, every field of the engine's own classes except [NonSerialized] bookkeeping. References
    /// to objects of the cloned hierarchy are remapped to their copies (also inside arrays, List&lt;T&gt; and
    /// [Serializable] classes); fields of types Unity does not serialize keep the clone's own value.
    /// </summary>
    internal static class FieldCopier
    {
        static readonly object Skip = new object();
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            CopyFields(source, target, map, 0);
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                object value = CopyValue(f.GetValue(source), map, depth);
                if (value != Skip) f.SetValue(target, value);
            }
        }

        static List<FieldInfo> SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out List<FieldInfo> list)) return list;
            list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
                    if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    list.Add(f);
                }
            }
            fieldCache[type] = list;
            return list;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                case UnityEvent e: return e.CloneRemapped(map);
                case Delegate _: return Skip;
            }
            Type type = value.GetType();
            if (type.IsValueType) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element = CopyValue(array.GetValue(i), map, depth + 1);
                    copy.SetValue(element == Skip ? null : element, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object element = CopyValue(item, map, depth + 1);
                    copy.Add(element == Skip ? null : element);
                }
                return copy;
            }
            bool serializableClass = type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType
                && (type.Namespace == null || !type.Namespace.StartsWith("System"));
            if (serializableClass && depth < 7)
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return Skip;
        }
    }
}
