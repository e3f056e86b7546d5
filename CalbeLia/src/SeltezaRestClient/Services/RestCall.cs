/*
 * Every call goes through SendAsync. It builds the URL from the base address, adds the bearer
 * token and a JSON body, and sends them through one shared HttpClient. The reply is then folded
 * into a RestResult: a parsed result, a protocol error with the server's messages, or a transport
 * failure whose status comes from the inner exception. Map then converts a result to another type
 * while keeping the error and login flags.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SeltezaRestClient.Dto;

namespace SeltezaRestClient.Services
{
    /// <summary>
    /// Sends JSON requests to the backup service and turns every answer or failure into a RestResult.
    /// </summary>
    internal static class RestCall
    {
        /// <summary>
        /// One client is shared by all calls. Its default timeout of 100 seconds surfaces as a
        /// TaskCanceledException, which is reported as Timeout.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();

        public static async Task<RestResult<T>> SendAsync<T>(IRestConnectionStateStore store, HttpMethod method, string path, object body = null)
        {
            var state = await store.GetAsync();
            // With no stored state, nothing is sent: the result has LoginRequired set and
            // RestResultError null.
            if (state == null)
            {
                return new RestResult<T> { LoginRequired = true };
            }

            return await SendAsync<T>(state.BaseUrl, state.Token, method, path, body);
        }

        public static async Task<RestResult<T>> SendAsync<T>(string baseUrl, string token, HttpMethod method, string path, object body = null)
        {
            // The base is trimmed and given exactly one trailing slash, so a path such as
            // "machines/5" resolves under the base's last segment instead of replacing it. A path
            // starting with "/" would still replace the base's whole path.
            var url = new Uri(new Uri(baseUrl.Trim().TrimEnd('/') + "/"), path);
            var request = new HttpRequestMessage(method, url);
            // A null token sends no Authorization header.
            if (token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            if (body != null)
            {
                // The body is serialised with Json.NET defaults as UTF-8 JSON.
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }

            try
            {
                using (var response = await Http.SendAsync(request))
                {
                    var json = await response.Content.ReadAsStringAsync();
                    // Any 2xx status counts as success. A body that does not parse as T throws out
                    // of this method, since only HttpRequestException and TaskCanceledException
                    // are caught.
                    if (response.IsSuccessStatusCode)
                    {
                        return new RestResult<T> { HasResult = true, Result = JsonConvert.DeserializeObject<T>(json) };
                    }

                    // Non-success status: HasResult stays false, and LoginRequired is set only for
                    // 401, not for 403 or others.
                    return new RestResult<T>
                    {
                        LoginRequired = response.StatusCode == HttpStatusCode.Unauthorized,
                        RestResultError = new RestResultError
                        {
                            Messages = ReadMessages(json),
                            WebExceptionStatus = WebExceptionStatus.ProtocolError,
                            HttpStatusCode = response.StatusCode,
                            Url = url
                        }
                    };
                }
            }
            catch (HttpRequestException ex)
            {
                // No response arrived, so there is no status code and the status is taken from the
                // inner exceptions.
                return Failure<T>(url, ex, StatusOf(ex));
            }
            catch (TaskCanceledException ex)
            {
                // No cancellation token is passed, so this is in practice the client's timeout.
                return Failure<T>(url, ex, WebExceptionStatus.Timeout);
            }
        }

        /// <summary>
        /// The selector runs only when there is a result; otherwise Result is default, and the
        /// error and LoginRequired carry over unchanged.
        /// </summary>
        public static RestResult<TOut> Map<T, TOut>(this RestResult<T> restResult, Func<T, TOut> selector)
        {
            return new RestResult<TOut>
            {
                HasResult = restResult.HasResult,
                Result = restResult.HasResult ? selector(restResult.Result) : default,
                RestResultError = restResult.RestResultError,
                LoginRequired = restResult.LoginRequired
            };
        }

        private static WebExceptionStatus StatusOf(HttpRequestException ex)
        {
            // Walks the inner-exception chain, and the first recognised type wins.
            for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
            {
                switch (inner)
                {
                    // This guarded case must come before the plain SocketException case, or
                    // name-lookup errors would report ConnectFailure.
                    case SocketException se when se.SocketErrorCode == SocketError.HostNotFound
                                              || se.SocketErrorCode == SocketError.NoData
                                              || se.SocketErrorCode == SocketError.TryAgain:
                        return WebExceptionStatus.NameResolutionFailure;
                    case SocketException _:
                        return WebExceptionStatus.ConnectFailure;
                    case AuthenticationException _:
                        return WebExceptionStatus.TrustFailure;
                    // A WebException passes its own status through.
                    case WebException we:
                        return we.Status;
                }
            }

            // With no recognised inner exception, the status is UnknownError.
            return WebExceptionStatus.UnknownError;
        }

        private static RestResult<T> Failure<T>(Uri url, Exception ex, WebExceptionStatus status)
        {
            // The exception's message becomes the single message. HttpStatusCode stays null and
            // LoginRequired stays false.
            return new RestResult<T>
            {
                RestResultError = new RestResultError
                {
                    Messages = new List<ApiMessage> { new ApiMessage { Message = ex.Message } },
                    WebExceptionStatus = status,
                    Url = url
                }
            };
        }

        private static IEnumerable<ApiMessage> ReadMessages(string json)
        {
            try
            {
                // Expects {"Messages":[...]}. A body without Messages, an empty body or the text
                // "null" gives an empty list.
                return JsonConvert.DeserializeAnonymousType(json, new { Messages = new List<ApiMessage>() })?.Messages ?? new List<ApiMessage>();
            }
            catch (JsonException)
            {
                // A non-JSON body, such as an HTML error page, gives an empty list.
                return new List<ApiMessage>();
            }
        }
    }
}
