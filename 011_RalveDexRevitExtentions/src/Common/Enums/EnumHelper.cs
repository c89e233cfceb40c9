using System;
using System.ComponentModel;
using System.Linq;

namespace RalveDex.Revit.Extentions.Common.Enums
{
    public static class EnumHelper
    {
        /// <summary>The value's [Description] text, or its name when it has none.</summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault();
            return attribute?.Description ?? value.ToString();
        }
    }
}
