/*
 * Numbering starts at 1, so an unset field holds 0, which matches no named status.
 */
namespace Dravafen.Automotive.Common.Domain.Auto
{
    public enum PlateTruckingStatus
    {
        Unknown = 1,

        Inhouse = 2,
        GivenToCustomer = 3,
        Lost = 4,
        TestDrive = 5
    }
}
