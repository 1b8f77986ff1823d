/*
 * Common base for the program's exceptions, with message, cause and parameterless constructors.
 */
using System;

namespace DorraRo.Exceptions
{
    public class BaseException : Exception
    {
        public BaseException(string message)
            : base(message)
        {

        }

        public BaseException()
        {
        }
        
        public BaseException(string message, Exception innerException) 
            : base(message, innerException)
        {
        }
    }
}
