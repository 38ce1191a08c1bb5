/*
 * Defines an exception type for application errors, optionally wrapping the underlying exception.
 */
using System;

namespace App.Client
{
    public class AppException : Exception
    {
        public AppException(string message) : base(message)
        {
        }
        public AppException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

}
