using System;
using System.Net;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// The outcome of a web api call: its status code and the exception it raised, if any
    /// </summary>
    public class QueryResponse
    {
        /// <summary>
        /// This leaves StatusCode at its default value of 0.
        /// </summary>
        public QueryResponse()
        {
        }

        public QueryResponse(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; set; }

        public Exception Exception { get; set; }
    }

    /// <summary>
    /// The only constructor takes the status code. Response stays at its default until it is
    /// assigned.
    /// </summary>
    public class QueryResponse<TResponse> : QueryResponse
    {
        public QueryResponse(HttpStatusCode statusCode)
            : base(statusCode)
        {
        }

        public TResponse Response { get; set; }
    }

    public class EmptyResponse
    {
    }
}
