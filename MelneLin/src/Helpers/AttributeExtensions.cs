/*
 * Reads the DescriptionAttribute text of an enum value, falling back to a default.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace MelneLin.Helpers
{
    public static class AttributeExtensions
    {
        #region Public helpers
        public static string GetDescription<TEnum>(this TEnum type, string defaultValue = null)
            where TEnum : Enum
        {
            // A value that is not a single named member has a ToString that names no field, so
            // memberInfo is null and defaultValue is returned.
            var memberInfo = type.GetType().GetField(type.ToString());
            return memberInfo?.GetCustomAttributes().FirstOfType<DescriptionAttribute, Attribute>()?.Description ?? defaultValue;
        }
        #endregion
    }
}
