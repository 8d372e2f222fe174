/*
 * Payment outcomes are numbered 0 to 3, and an unset field reads as Pending.
 */
namespace Dravafen.Automotive.Common.Domain.Finance
{
    public enum PaymentStatus
    {
        Pending = 0,
        Succeeded = 1,
        Failed = 2,
        Refunded = 3
    }
}
