// Stand-in for Accord.NET's Accord.IO.Serializer: a deep copy of an object graph, made by reflection (the
// binary formatter that a serializer would use is gone from .NET).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Accord.IO
{
    public static class Serializer
    {
        /// <summary>
        /// Unlike Accord's DeepClone, which goes through binary serialization and so needs
        /// serializable types, this copies any object graph field by field by reflection. A
        /// reference-keyed map keeps shared objects shared and cycles closed.
        /// </summary>
        public static T DeepClone<T>(this T obj)
        {
            return (T)Clone(obj, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }

        private static object Clone(object obj, Dictionary<object, object> clones)
        {
            if (obj == null)
                return null;
            var type = obj.GetType();
            if (type.IsPrimitive || type.IsEnum || obj is string || obj is Delegate || obj is Type || obj is Pointer)
                return obj;
            if (clones.TryGetValue(obj, out var done))
                return done;
            if (obj is Array array)
            {
                var copy = (Array)array.Clone();
                clones[obj] = copy;
                var elementType = type.GetElementType();
                if (!elementType.IsPrimitive && !elementType.IsEnum && elementType != typeof(string))
                {
                    var index = new int[array.Rank];
                    for (int i = 0; i < array.Length; i++)
                    {
                        for (int d = array.Rank - 1, rest = i; d >= 0; d--)
                        {
                            int length = array.GetLength(d);
                            index[d] = array.GetLowerBound(d) + rest % length;
                            rest /= length;
                        }
                        copy.SetValue(Clone(array.GetValue(index), clones), index);
                    }
                }
                return copy;
            }
            var clone = RuntimeHelpers.GetUninitializedObject(type);
            clones[obj] = clone;
            for (var t = type; t != null; t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(clone, Clone(field.GetValue(obj), clones));
            return clone;
        }
    }
}
