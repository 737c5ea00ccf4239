/*
 * Adds no state to Exception; its constructors pass message and inner exception through, so
 * callers can catch it by type.
 */
using System;

namespace JPK.Models
{
    public class NipException : Exception
    {
        public NipException()
        {
        }

        public NipException(string message)
            : base(message)
        {
        }

        public NipException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
