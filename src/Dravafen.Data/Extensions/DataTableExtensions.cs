/*
 * Exposes each DataRow of a table as a DynamicRow wrapper.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dravafen.Common.Utility;

namespace Dravafen.Data.Extensions
{
    public static class DataTableExtensions
    {
        public static IEnumerable<dynamic> AsDynamicEnumerable(this DataTable table)
        {
            Guard.NotNull(() => table);
            // Select is deferred: rows are wrapped only while the result is enumerated.
            return table.AsEnumerable().Select(row => new DynamicRow(row));
        }
    }
}
