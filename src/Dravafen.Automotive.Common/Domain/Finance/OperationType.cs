/*
 * Debit is +1, Credit is -1, and Indifferent is 0, which is also the unset default.
 */
namespace Dravafen.Automotive.Common.Domain.Finance
{
    public enum OperationType
    {
        Debit = 1,
        Indifferent = 0,
        Credit = -1,
    }
}
