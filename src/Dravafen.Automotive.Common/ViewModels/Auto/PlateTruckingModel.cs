/*
 * Carries the fields of one record: a vehicle given by make and model ids with their nested view
 * models, year and VIN, the person it was given to with contact details and address, the given,
 * expected and return dates, days late and fee amounts. It holds no logic, so DaysLate and
 * FeesOutstanding are whatever the code filling it sets.
 */
using System;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Auto
{
    public class PlateTruckingModel : IModel
    {
        public int Id { get; set; }

        public string No { get; set; }

        public string Description { get; set; }

        public int MakeId { get; set; }

        public ManufacturerViewModel Make { get; set; }

        public int ModelId { get; set; }

        public ManufacturerModelViewModel Model { get; set; }

        public int Year { get; set; }

        public string Vin { get; set; }

        public int Status { get; set; }

        public bool Insured { get; set; }

        public string GivenTo { get; set; }

        public string ContactInfo { get; set; }

        public string Address { get; set; }

        public DateTime GivenDate { get; set; }

        public DateTime? ExpectedDate { get; set; }

        public DateTime? ReturnDate { get; set; }

        public int DaysLate { get; set; }

        public decimal Fees { get; set; }

        public decimal FeesPaid { get; set; }

        public decimal FeesOutstanding { get; set; }

        public string Comments { get; set; }

        public bool IsNew { get; set; }

        public bool IsDirty { get; set; }

        public bool IsDeleted { get; set; }
    }
}
