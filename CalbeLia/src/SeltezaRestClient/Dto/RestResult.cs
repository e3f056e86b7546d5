/*
 * The outcome of a REST call. On success RestCall sets HasResult and Result. Otherwise it fills
 * RestResultError, and it sets LoginRequired for a 401 response or for missing connection state,
 * in which case the error may be null.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace SeltezaRestClient.Dto
{
    public class RestResult<T>
    {
        public bool HasResult { get; set; }
        public T Result { get; set; }
        public RestResultError RestResultError { get; set; }
        public bool LoginRequired { get; set; }
    }

    public class RestResultError
    {
        public IEnumerable<ApiMessage> Messages { get; set; }
        public WebExceptionStatus WebExceptionStatus { get; set; }
        public HttpStatusCode? HttpStatusCode { get; set; }
        public Uri Url { get; set; }
    }

    public class ApiMessage
    {
        public string Message { get; set; }
    }

    public class PagedList<T> : List<T>
    {
        /// <summary>
        /// A single page of items, with an optional TotalCount.
        /// </summary>
        public long? TotalCount { get; set; }
    }
}
