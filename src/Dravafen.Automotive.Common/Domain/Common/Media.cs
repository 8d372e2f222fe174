/*
 * Describes one stored media file by guid, name, path, type, folder and display order. It keeps
 * both the current and the initial name and content length, so the values from upload stay beside
 * later ones. IsSynced and Deleted are plain flags.
 */
using System;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Common
{
    public class Media : Model
    {
        public virtual Guid MediaId { get; set; }

        public virtual string MediaName { get; set; }

        public virtual string MediaPath { get; set; }

        public virtual string MediaType { get; set; }

        /// <summary>
        /// MediaSize is text, kept apart from the numeric ContentLength.
        /// </summary>
        public virtual string MediaSize { get; set; }

        public virtual string MediaFolder { get; set; }

        public virtual int MediaOrder { get; set; }

        public virtual long ContentLength { get; set; }

        public virtual string InitialName { get; set; }

        public virtual long InitialContentLength { get; set; }

        public virtual DateTime CreatedOn { get; set; }

        public virtual bool IsSynced { get; set; }

        public virtual bool Deleted { get; set; }
    }
}
