/*
 * Search filter input that extends HttpRequestModel with a document type, make, model and color,
 * and with lower and upper bounds for price, mileage, year and date.
 */
using System;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.ViewModels.Common;

namespace Dravafen.Automotive.Common.ViewModels.Auto
{
    public class ItemRequestModel : HttpRequestModel
    {
        public DocType DocType { get; set; }

        public string Make { get; set; }

        public string Model { get; set; }

        public string Color { get; set; }

        /// <summary>
        /// Bounds are nullable and not checked against each other here, so a MinPrice above
        /// MaxPrice is passed on as it is.
        /// </summary>
        public decimal? MinPrice { get; set; }

        public decimal? MaxPrice { get; set; }

        /// <summary>
        /// The mileage bounds are decimal, though ItemModel.Mileage is an int?.
        /// </summary>
        public decimal? MinMileage { get; set; }

        public decimal? MaxMileage { get; set; }

        public int? MinYear { get; set; }

        public int? MaxYear { get; set; }

        public DateTime? From { get; set; }

        public DateTime? To { get; set; }

        public string FilterBy { get; set; }
    }
}
