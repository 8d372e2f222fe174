/*
 * Pending is 0, so it is the value of any unset CartItemStatus.
 */
namespace Dravafen.Automotive.Common.Domain.Auto
{
    public enum CartItemStatus
    {
        Pending = 0,
        Dirty = 1,
        Paid = 2,
        Expired = 3
    }
}
