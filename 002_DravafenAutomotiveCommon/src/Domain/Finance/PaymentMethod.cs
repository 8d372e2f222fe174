using System.Runtime.Serialization;

namespace Dravafen.Automotive.Common.Domain.Finance
{
    [DataContract]
    public enum PaymentMethod
    {
        Unknown = -1,

        Check,

        Transfer,

        Cash,

        CreditCard
    }
}
