using System.Data;

namespace Dravafen.Data.Extensions
{
    public static class DataSetExtensions
    {
        /// <summary>
        /// Gets the first table in a <see cref="System.Data.DataTableCollection">DataTableCollection</see>.
        /// </summary>
        /// <param name="dataSet">The data set.</param>
        /// <returns>The first <see cref="System.Data.DataTable">DataTable</see> in the collection.</returns>
        public static DataTable FirstTable(this DataSet dataSet)
        {
            return dataSet.Tables[0];
        }

        /// <summary>
        /// Gets the table at the specified index.
        /// </summary>
        /// <param name="dataSet">The data set.</param>
        /// <param name="index">The index to find.</param>
        /// <returns>The <see cref="System.Data.DataTable">DataTable</see> at the specified index in the collection.</returns>
        public static DataTable TableByIndex(this DataSet dataSet, int index)
        {
            return dataSet.Tables[index];
        }
    }
}
