/*
 * Exception type that carries only the message passed to its base class.
 */
using System;

namespace ReversibleBIMModule.Helpers.Exceptions
{
    internal class InvalidParameterValueException : Exception
    {
        public InvalidParameterValueException(string message) : base(message)
        {
        }
    }
}
