/*
 * Exception that carries only a message and signals an empty token.
 */
namespace DorraRo.Exceptions
{
    public class EmptyTokenException : BaseException
    {
        public EmptyTokenException(string message): base(message)
        {

        }
    }
}
