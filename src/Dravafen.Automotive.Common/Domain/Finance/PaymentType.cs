/*
 * Unknown is -1, so an unset field holds 0, which is Deposit.
 */
namespace Dravafen.Automotive.Common.Domain.Finance
{
    public enum PaymentType
    {
        Unknown = -1,
        Deposit = 0,
        FullPayment = 1,
        Finance = 2
    }
}
