/*
 * Unknown is -1 and the rest count up from 0: Check is 0 and the unset default, Transfer is 1,
 * Cash is 2, and CreditCard is 3.
 */
using System.Runtime.Serialization;

namespace Dravafen.Automotive.Common.Domain.Finance
{
    [DataContract]
    public enum PaymentMethod
    {
        [EnumMember]
        Unknown = -1,

        [EnumMember]
        Check,

        [EnumMember]
        Transfer,

        [EnumMember]
        Cash,

        [EnumMember]
        CreditCard
    }
}
