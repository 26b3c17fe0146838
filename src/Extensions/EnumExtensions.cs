using System;
using Plugin.AutoClosing.App.Models.Enums;

namespace Plugin.AutoClosing.App.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>True when the V2 rules (order statuses) are in force, false for V1.</summary>
        public static bool UseOrderStatus(this ClosedTypeEnum closedType)
        {
            return closedType == ClosedTypeEnum.OrderStatus;
        }

        /// <summary>The member of T with this name, or null for anything that is not one.</summary>
        public static T? ParseToEnum<T>(this string value) where T : struct
        {
            return value != null && Enum.IsDefined(typeof(T), value) ? (T)Enum.Parse(typeof(T), value) : (T?)null;
        }
    }
}
