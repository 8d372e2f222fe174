/*
 * Converts a DataRowView cell to a number, string or boolean through System.Convert. Each
 * conversion has two overloads: one finds the cell by column name and the other by column
 * position. ToInt16 narrows to 16 bits but returns int.
 */
using System;
using System.Data;

namespace Dravafen.Data.Extensions
{
    /// <summary>
    /// The following methods bypass exception problems created by using reflection within
    /// the DataRowView, if you never refer to a value by its property name.
    /// </summary>
    public static class DataRowViewExtensions
    {
        public static int ToInt16(this DataRowView rowView, string property)
        {
            // Convert.ToInt16 throws OverflowException for values outside -32768 to 32767, so
            // 40000 fails even though the return type is int.
            return Convert.ToInt16(rowView[property]);
        }

        public static int ToInt16(this DataRowView rowView, int index)
        {
            return Convert.ToInt16(rowView[index]);
        }

        public static int ToInt32(this DataRowView rowView, string property)
        {
            return Convert.ToInt32(rowView[property]);
        }

        public static int ToInt32(this DataRowView rowView, int index)
        {
            return Convert.ToInt32(rowView[index]);
        }

        public static string GetString(this DataRowView rowView, string property)
        {
            // A DBNull cell gives an empty string here, whereas the numeric and boolean
            // conversions throw InvalidCastException for DBNull.
            return Convert.ToString(rowView[property]);
        }

        public static string GetString(this DataRowView rowView, int index)
        {
            return Convert.ToString(rowView[index]);
        }

        public static decimal ToDecimal(this DataRowView rowView, string property)
        {
            return Convert.ToDecimal(rowView[property]);
        }

        public static decimal ToDecimal(this DataRowView rowView, int index)
        {
            return Convert.ToDecimal(rowView[index]);
        }

        /// <summary>
        /// Zero or nonzero numbers map to false or true. Strings other than "True" or "False",
        /// ignoring case, throw FormatException.
        /// </summary>
        public static bool ToBoolean(this DataRowView rowView, string property)
        {
            return Convert.ToBoolean(rowView[property]);
        }

        public static string ToString(this DataRowView rowView, string property)
        {
            return rowView[property].ToString();
        }
    }
}
