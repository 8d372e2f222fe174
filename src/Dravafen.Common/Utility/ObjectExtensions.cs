using System;
using System.Globalization;
using System.Linq;

namespace Dravafen.Common.Utility
{
    public static class ObjectExtensions
    {
        public static bool IsNull(this object value)
        {
            return value == null;
        }

        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> with the name when the value is null.
        /// </summary>
        public static void NotNull(this object value, string name)
        {
            Guard.NotNull(value, name);
        }

        /// <summary>
        /// Converts the value, or the invariant text of it, to the given type.
        /// </summary>
        public static object As(this object value, Type type)
        {
            var text = value as string;
            return text != null && type != typeof(string)
                ? TypeHelper.GetTypeConverter(type).ConvertFromInvariantString(text)
                : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The exception's message followed by those of its inner exceptions.
        /// </summary>
        public static string ToFriendlyString(this Exception exception)
        {
            var messages = new System.Collections.Generic.List<string>();
            for (var current = exception; current != null; current = current.InnerException)
            {
                messages.Add(current.Message);
            }
            return string.Join(" ", messages);
        }

        /// <summary>
        /// Copies the value of every public readable and writable property onto the target.
        /// </summary>
        public static void CopyValuesTo<T>(this T source, T target)
        {
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                property.SetValue(target, property.GetValue(source));
            }
        }

        /// <summary>
        /// Converts the value to the given type, rounding numbers as Convert does.
        /// </summary>
        public static T As<T>(this object value)
        {
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Whether every bit of the flag is set in the value.
        /// </summary>
        public static bool Has<T>(this T value, T flag) where T : struct
        {
            var bits = Convert.ToInt64(flag);
            return (Convert.ToInt64(value) & bits) == bits;
        }

        /// <summary>
        /// How long ago the moment was, in words: "just now", "5 minutes ago", "3 days ago".
        /// </summary>
        public static string TimeAgo(this DateTime moment)
        {
            var span = DateTime.Now - moment;
            if (span.TotalMinutes < 1) return "just now";
            if (span.TotalHours < 1) return Ago((int)span.TotalMinutes, "minute");
            if (span.TotalDays < 1) return Ago((int)span.TotalHours, "hour");
            if (span.TotalDays < 30) return Ago((int)span.TotalDays, "day");
            if (span.TotalDays < 365) return Ago((int)(span.TotalDays / 30), "month");
            return Ago((int)(span.TotalDays / 365), "year");
        }

        private static string Ago(int count, string unit)
        {
            return count + " " + unit + (count == 1 ? "" : "s") + " ago";
        }
    }
}
