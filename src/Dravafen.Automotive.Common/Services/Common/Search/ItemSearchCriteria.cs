using System;
using Dravafen.Automotive.Common.Domain.Auto;

namespace Dravafen.Automotive.Common.Services.Common.Search
{
    /// <summary>
    /// What an item statistics report covers: the affiliate and document type of its items, the
    /// text to search, and the date range with the date field it applies to.
    /// </summary>
    public class ItemSearchCriteria
    {
        /// <summary>
        /// The affiliate (site host) whose items the report covers; all items when empty.
        /// </summary>
        public string Affiliate { get; set; }

        public DocType ReportType { get; set; }

        /// <summary>
        /// The id, vin, make, model, company, type, title status, deal status or brand to search.
        /// </summary>
        public string Search { get; set; }

        public DateTime? ReportFrom { get; set; }

        public DateTime? ReportTo { get; set; }

        /// <summary>
        /// The date the range applies to: "LotDate", "PurchaseDate" or "SoldDate".
        /// </summary>
        public string ReportBy { get; set; }
    }
}
