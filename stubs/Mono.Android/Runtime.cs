// Stand-in for Mono.Android (Android.Runtime, Android.Util): marker types only; resource ids need no runtime fix-up and map back to their names.
using System;
using System.Linq;
using System.Reflection;

namespace Android.Runtime {
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager {
        public static void UpdateIdValues() { }

        // The name of a resource id in the app's generated Resource class, by kind ("Layout", "Drawable").
        internal static string NameOf(string kind, int id) => AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
            .Where(t => t.Name == kind && t.DeclaringType?.Name == "Resource")
            .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
            .First(f => f.FieldType == typeof(int) && (int)(f.IsLiteral ? f.GetRawConstantValue() : f.GetValue(null)) == id).Name;
    }
}

namespace Android.Util {
    public interface IAttributeSet { }
}
