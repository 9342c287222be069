using System;
using System.Net;

namespace Callisto.Api.Data.Response
{
    /// <summary>
    /// Result of one call: the parsed answer, its raw text, the HTTP status of an error answer
    /// (unset on transport errors) and the exception that ended the call, if any.
    /// </summary>
    public class ApiResponse<T>
    {
        public T Response { get; set; }

        public string RawResponse { get; set; }

        public HttpStatusCode? StatusCode { get; set; }

        public Exception Exception { get; private set; }

        public bool IsSuccess => Exception == null;

        public void SetException(Exception ex)
        {
            Exception = ex;
        }
    }
}
