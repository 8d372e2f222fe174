/*
 * Exception that carries only a message, with no inner exception.
 */
using System;

namespace Dravafen.Common.ErrorHandling
{
    public class CommonException : Exception
    {
        public CommonException(string message) : base(message)
        {
        }
    }
}
