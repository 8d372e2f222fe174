using System;
using System.Runtime.Serialization;

namespace Dravafen.Automotive.Common.Domain.Auto
{
    [DataContract]
    [Flags]
    public enum ItemFlags
    {
        None = 0,
        Marked = 1,
        Checked = 2,
        Colored = 4
    }
}
