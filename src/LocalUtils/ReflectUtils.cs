using System.Reflection;
using System;

namespace LocalUtils
{
    /// <summary>
    /// Calls eachFieldInfo for each public field of obj's runtime type, in the reverse of the order
    /// GetFields returns them; obj must not be null.
    /// </summary>
    public static class ReflectUtils
    {
        public static void ForeachPublicFlatField(object obj, Action<FieldInfo> eachFieldInfo)
        {
            Type type = obj.GetType();
            FieldInfo[] fieldInfos = type.GetFields();
            for (int i = fieldInfos.Length - 1; i >= 0; --i)
            {
                eachFieldInfo(fieldInfos[i]);
            }
        }
    }
}
