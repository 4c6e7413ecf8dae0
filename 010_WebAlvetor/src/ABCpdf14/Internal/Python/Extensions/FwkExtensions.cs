/*
 * Adds generic GetCustomAttribute extension methods to MemberInfo. Each calls
 * Attribute.GetCustomAttribute, with or without the inherit flag, and casts the result to T, so a
 * missing attribute gives null.
 */
using System;
using System.Reflection;
using Runtime = WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Python.Extensions {
    internal static class FwkExtensions {
        public static T GetCustomAttribute<T>(this MemberInfo element) where T : System.Attribute {
            return (T)Attribute.GetCustomAttribute(element, typeof(T));
        }
        public static T GetCustomAttribute<T>(this MemberInfo element, bool inherit) where T : System.Attribute {
            return (T)Attribute.GetCustomAttribute(element, typeof(T), inherit);
        }
    }
}
