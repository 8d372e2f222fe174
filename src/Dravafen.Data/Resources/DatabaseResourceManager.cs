using System.Globalization;
using System.Resources;
using Dravafen.Configuration;

namespace Dravafen.Data.Resources
{
    /// <summary>
    /// Resource manager that retreives its reader from the <see cref="DatabaseResourceReader"/>.
    /// </summary>
    public class DatabaseResourceManager : ResourceManager, IDatabaseResourceManager
    {
        #region private fields

        /// <summary>
        /// The <see cref="DatabaseResourceReader"/>.
        /// </summary>
        private readonly DatabaseResourceReader _reader;

        #endregion

        #region .ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseResourceManager"/> class.
        /// </summary>
        public DatabaseResourceManager(DatabaseResourceReader reader)
            : base(typeof(DatabaseResourceReader))
        {
            if (reader != null)
            {
                _reader = reader;
            }
        }

        #endregion

        #region public members

        /// <summary>
        /// Reads cultured resources from the database using the <see cref="DatabaseResourceReader.GetEnumerator"/> method.
        /// </summary>
        protected override ResourceSet InternalGetResourceSet(CultureInfo culture, bool createIfNotExists, bool tryParents)
        {
            var rs = (DatabaseResourceSet)ResourceSets[culture.Name];
            if (rs == null)
            {
                // Only the reader's own culture has a set; another culture falls back to its parents.
                if (!culture.Equals(_reader.Culture))
                    return tryParents && !culture.Equals(CultureInfo.InvariantCulture) ? InternalGetResourceSet(culture.Parent, createIfNotExists, true) : null;
                rs = new DatabaseResourceSet(_reader);
                ResourceSets.Add(culture.Name, rs);
            }

            return rs;
        }

        /// <summary>
        /// Releases all resources used by this <see cref="DatabaseResourceManager"/> instance.
        /// </summary>
        public override void ReleaseAllResources()
        {
            // Release the resources in the reader object.
            base.ReleaseAllResources();

            // Dispose the reader object and release its resources.
            _reader.Dispose();
        }

        public void Dispose()
        {
            ReleaseAllResources();
        }

        #endregion
    }
}
