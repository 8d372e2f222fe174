/*
 * Document states; Unknowm is 0, so it is the default.
 */
namespace Dravafen.Automotive.Common.Domain.Auto
{
    public enum DocType
    {
        Unknowm = 0,
        Published = 1,
        Sold = 2,

        PartsOnly = 3,
        Archive = 10,

        /// <summary>
        /// These aliases share numbers, so Inventory == Purchase is true and 1 prints as only one
        /// name.
        /// </summary>
        Inventory = Published,
        WebLot = Published,
        Purchase = Published,
        Sale = Sold
    }
}
