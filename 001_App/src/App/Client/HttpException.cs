using System;

namespace App.Client
{
    /// <summary>
    /// Transport or service error with a message for the user.
    /// </summary>
    public class HttpException : Exception
    {
        public HttpException(string message) : base(message ?? "알 수 없는 오류입니다")
        {
        }
    }
}
