/*
 * Reads a named DataRow column as a nullable struct or a reference type, returning null for a
 * DBNull field.
 */
using System;
using System.Data;
using Dravafen.Common.Utility;

namespace Dravafen.Data.Extensions
{
    public static class DataRowExtensions
    {
        public static T? GetNullableValue<T>(this DataRow row, string columnName) where T : struct
        {
            object field = row[columnName];
            if (Convert.IsDBNull(field)) return null;
            // The unboxing cast throws InvalidCastException when the stored value is not a boxed
            // T.
            return ((T?)field);
        }

        public static T GetValue<T>(this DataRow row, string columnName) where T : class
        {
            object field = row[columnName];
            if (Convert.IsDBNull(field)) return null;
            return ((T)field);
        }
    }
}
