/*
 * Carries an access error message with an optional inner exception; the protected constructor
 * restores instances from serialized data, as the Serializable attribute allows.
 */
using System;
using System.Runtime.Serialization;

namespace GarroLix.Exceptions
{
    [Serializable]
    internal class AccessException : Exception
    {
        public AccessException()
        {
        }

        public AccessException(string message) : base(message)
        {
        }

        public AccessException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected AccessException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
