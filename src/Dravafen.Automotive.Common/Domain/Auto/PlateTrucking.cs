/*
 * Tracks one plate given out. It holds the vehicle by make, model, year and VIN, who received it
 * and their contact and address, the given, expected and return dates, days late and fees. MakeId
 * and ModelId are required ints that point to Manufacturer and ManufacturerModel. Nothing here
 * checks that the model belongs to the make.
 */
using System;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Auto
{
    public class PlateTrucking : Model
    {
        public virtual int Id { get; set; }

        public virtual string No { get; set; }

        public virtual string Description { get; set; }

        public virtual int MakeId { get; set; }

        public virtual Manufacturer Make { get; set; }

        public virtual int ModelId { get; set; }

        public virtual ManufacturerModel Model { get; set; }

        public virtual int Year { get; set; }

        public virtual string Vin { get; set; }

        public virtual int Status { get; set; }

        public virtual bool Insured { get; set; }

        public virtual string GivenTo { get; set; }

        public virtual string ContactInfo { get; set; }

        public virtual string Address { get; set; }

        public virtual DateTime GivenDate { get; set; }

        public virtual DateTime? ExpectedDate { get; set; }

        public virtual DateTime? ReturnDate { get; set; }

        /// <summary>
        /// DaysLate and FeesOutstanding are stored values; this class does not compute them from
        /// the dates or from Fees minus FeesPaid, so they stay as last written.
        /// </summary>
        public virtual int DaysLate { get; set; }

        public virtual decimal Fees { get; set; }

        public virtual decimal FeesPaid { get; set; }

        public virtual decimal FeesOutstanding { get; set; }

        public virtual string Comments { get; set; }
    }
}
