/*
 * Bit flags for an item that combine with |, so Marked | Colored is 5. EnumMember lets
 * data-contract serialization carry each named value.
 */
using System;
using System.Runtime.Serialization;

namespace Dravafen.Automotive.Common.Domain.Auto
{
    [DataContract]
    [Flags]
    public enum ItemFlags
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        Marked = 1,
        [EnumMember]
        Checked = 2,
        [EnumMember]
        Colored = 4
    }
}
