using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using Dravafen.Configuration;

namespace Dravafen.Data.Resources
{
    /// <summary>
    /// Resource reader that retrieves data from a database.
    /// </summary>
    public abstract class DatabaseResourceReader : IResourceReader
    {
        #region private fields

        /// <summary>
        /// The <see cref="Database"/>.
        /// </summary>
        private readonly Database _database;

        private readonly CultureInfo _culture;
        #endregion

        #region protected fields

        /// <summary>
        /// The <see cref="Dictionary{TKey,TValue}"/>.
        /// </summary>
        protected readonly Dictionary<object, object> Resources = new Dictionary<object, object>();

        #endregion

        #region .ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseResourceReader"/> class.
        /// </summary>
        /// <param name="database">The <see cref="Database"/>.</param>
        protected DatabaseResourceReader(Database database, CultureInfo culture)
        {
            _culture = culture;
            if (database != null)
            {
                _database = database;
            }
        }

        #endregion

        #region public members

        /// <summary>
        /// The culture of the resources this reader reads.
        /// </summary>
        public CultureInfo Culture
        {
            get { return _culture; }
        }

        /// <summary>
        /// Closes the resource reader.
        /// </summary>
        public void Close()
        {
            // Close the connection to the database
            _database.CloseConnection();
        }

        /// <summary>
        /// Gets an enumerator for a resource.
        /// </summary>
        /// <returns>An enumerator for a resource.</returns>
        public IDictionaryEnumerator GetEnumerator()
        {
            // Read all resources from the database, if this has not been executed before.
            if (Resources.Count == 0)
            {
                ReadResources();
            }

            return Resources.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public virtual void Dispose()
        {
            Resources.Clear();
            Close();
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Reads all resources.
        /// </summary>
        protected abstract void ReadResources();

        #endregion
    }
}
