/*
 * Describes one media file: its Guid, an optional owning ItemId, name, path, type, size text,
 * folder, order, content length and creation time. SetAsMainImage is nullable, so it may be left
 * unset.
 */
using System;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Common
{
    public class MediaModel : IModel
    {
        public Guid MediaId { get; set; }

        public long? ItemId { get; set; }

        public string MediaName { get; set; }

        public string MediaPath { get; set; }

        public string MediaType { get; set; }

        public string MediaSize { get; set; }

        public string MediaFolder { get; set; }

        public int MediaOrder { get; set; }

        public long ContentLength { get; set; }

        public DateTime CreatedOn { get; set; }

        public bool? SetAsMainImage { get; set; }
    }
}
