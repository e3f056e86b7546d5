/*
 * Exception that carries a failed call's RestResultError; its message is the default one.
 */
using System;
using SeltezaRestClient.Dto;

namespace CalbeLia.Exceptions
{
    public class RestException : Exception
    {
        public RestException(RestResultError restResultError)
        {
            RestResultError = restResultError;
        }

        public RestResultError RestResultError { get; }
    }
}
