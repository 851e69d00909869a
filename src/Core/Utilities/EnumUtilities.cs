using System;
using System.Linq;
using System.Reflection;

namespace SolneZo.Core.Utilities
{
    public static class EnumUtilities
    {
        /// <summary>
        /// Finds the named enum member and returns its attribute of type TAttribute.
        /// </summary>
        public static TAttribute GetCustomAttribute<TAttribute>(Type enumType, string valueName)
            where TAttribute : Attribute
        {
            var member = enumType.GetMember(valueName).FirstOrDefault();
            // An unknown member name leaves member null, and falls through to the error below.
            var attributeValue = member?.GetCustomAttribute<TAttribute>();
            if (attributeValue != null) return attributeValue;
            // CreateThrow always throws here, so the return below is never reached.
            Error.CreateThrow(18, $"Cannot find attribute of '{typeof(TAttribute).Name}' on '{enumType.Name}.{valueName}'.");
            return default;
        }
    }
}
