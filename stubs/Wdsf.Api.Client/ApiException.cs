// Stand-in for the WDSF API client library's ApiException (Wdsf.Api.Client.Exceptions): a failed
// call with the service's status code and message.
using System;

namespace Wdsf.Api.Client.Exceptions
{
    public class ApiException : Exception
    {
        public ApiException(string message, int statusCode, Exception innerException)
            : base(message, innerException)
        {
            this.StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }
}
