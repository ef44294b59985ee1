// Stands in for Mono.Android's Android.Runtime (JniHandleOwnership, GeneratedEnum, ResourceIdManager).
using System;
using System.Reflection;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
    }

    public static class ResourceIdManager
    {
        private static bool updating;
        private static bool updated;

        // As Xamarin does at start: the library's Resource fields get the app's ids, matched by
        // nested class and field name.
        public static void UpdateIdValues()
        {
            lock (typeof(ResourceIdManager))
            {
                // The copy runs at most once per process and only after AppRuntime has an
                // Application, so a later run with another app keeps the ids of the first.
                if (updating || updated)
                    return;
                var appResource = AppRuntime.ResourceClass;
                if (appResource == null)
                    return;
                updating = true;
                try
                {
                    foreach (var reference in appResource.Assembly.GetReferencedAssemblies())
                    {
                        Assembly assembly;
                        Type[] types;
                        try
                        {
                            assembly = Assembly.Load(reference);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        try
                        {
                            types = assembly.GetTypes();
                        }
                        catch (ReflectionTypeLoadException)
                        {
                            continue;
                        }
                        foreach (var type in types)
                        {
                            // Only directly referenced assemblies are searched, and one that fails
                            // to load is skipped without a message.
                            if (type.Name == "Resource" && type.DeclaringType == null && type.GetNestedType("String") != null)
                                CopyIds(appResource, type);
                        }
                    }
                    updated = true;
                }
                finally
                {
                    updating = false;
                }
            }
        }

        private static void CopyIds(Type from, Type to)
        {
            foreach (var nested in to.GetNestedTypes())
            {
                var source = from.GetNestedType(nested.Name);
                if (source == null)
                    continue;
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.FieldType != typeof(int) || field.IsInitOnly || field.IsLiteral)
                        continue;
                    var value = source.GetField(field.Name, BindingFlags.Public | BindingFlags.Static);
                    if (value != null && value.FieldType == typeof(int))
                        field.SetValue(null, value.GetValue(null));
                }
            }
        }
    }
}
