using System;
using System.Linq.Expressions;

namespace Dravafen.Common.Utility
{
    public static class Guard
    {
        /// <summary>
        /// Throws <see cref="ArgumentException"/> with the argument's name when it is null or empty.
        /// </summary>
        public static void NotNullOrEmpty(string argument, string name)
        {
            if (string.IsNullOrEmpty(argument))
            {
                throw new ArgumentException("The value must not be empty.", name);
            }
        }

        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> with the argument's name when it is null.
        /// </summary>
        public static void NotNull(object argument, string name)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> named after the argument when it is null.
        /// </summary>
        public static void NotNull<T>(Expression<Func<T>> argument) where T : class
        {
            if (argument.Compile()() == null)
            {
                var member = argument.Body as MemberExpression;
                throw new ArgumentNullException(member != null ? member.Member.Name : null);
            }
        }
    }
}
