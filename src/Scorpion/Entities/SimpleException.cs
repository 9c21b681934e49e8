/*
 * Exception that carries only a message, with no inner exception.
 */
using System;

namespace Scorpion.Entities
{
    public class SimpleException : Exception
    {
        public SimpleException(string message) : base(message) { }
    }
}
