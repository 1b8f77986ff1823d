/*
 * Exception type for authentication-info failures that keeps the underlying cause.
 */
using System;

namespace DorraRo.Exceptions
{
    public class AuthInfoException : BaseException
    {
        public AuthInfoException(string message, Exception ex)
            : base(message, ex)
        {
        }
    }
}
