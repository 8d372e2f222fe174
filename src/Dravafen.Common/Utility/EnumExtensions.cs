using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravafen.Common.Utility
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The values of the enum by number, each with its name.
        /// </summary>
        public static IDictionary<int, string> EnumToDictionary<T>() where T : struct
        {
            return Enum.GetValues(typeof(T)).Cast<object>().ToDictionary(v => Convert.ToInt32(v), v => v.ToString());
        }
    }
}
