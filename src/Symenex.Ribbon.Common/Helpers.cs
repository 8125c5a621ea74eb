using System;
using System.Linq;
using System.Reflection;

namespace Symenex.Ribbon.Common
{
    /// <summary>
    /// CLASS: Helpers
    /// USAGE: Late-bound loading of the product's windows: create a type by assembly and name, set a
    /// property and run a method by name.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// FUNCTION: LoadType
        /// USAGE: Creates an instance of typeName from the assembly, loading it into the domain when it is not loaded yet.
        /// </summary>
        public static object LoadType(AppDomain domain, string stringAssemblyName, string stringTypeName)
        {
            Assembly assembly = domain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == stringAssemblyName || a.FullName == stringAssemblyName)
                ?? domain.Load(stringAssemblyName);
            Type type = assembly.GetType(stringTypeName, true);
            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// FUNCTION: SetObjectProperty
        /// USAGE: Sets the public property of the given name and type.
        /// </summary>
        public static void SetObjectProperty(object target, string stringPropertyName, string stringPropertyTypeName, object value)
        {
            PropertyInfo property = target.GetType().GetProperty(stringPropertyName, Type.GetType(stringPropertyTypeName, true));
            property.SetValue(target, value, null);
        }

        /// <summary>
        /// FUNCTION: RunMethod
        /// USAGE: Runs the public method whose parameters have the given type names, with the values converted to them.
        /// </summary>
        public static object RunMethod(object target, string stringMethodName, string[] arrayParameterTypes, string[] arrayParameterValues)
        {
            Type[] types = arrayParameterTypes.Select(t => Type.GetType(t, true)).ToArray();
            MethodInfo method = target.GetType().GetMethod(stringMethodName, types);
            object[] values = new object[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                values[i] = Convert.ChangeType(arrayParameterValues[i], types[i]);
            }
            return method.Invoke(target, values);
        }
    }
}
