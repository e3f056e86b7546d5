/*
 * Turns awaited REST results into plain values, exceptions or UI result models, and sorts web
 * exception statuses into connection failures or not. ResolveDataOrThrow and ToActionResultModel
 * both go through ThrowIfLoginRequired, so a login-required result surfaces as
 * LoginRequiredException before any other error handling. GetResultErrorsSafe supplies the
 * flattened error text.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CalbeLia.Exceptions;
using CalbeLia.Models;
using SeltezaRestClient.Dto;

namespace CalbeLia
{
    public static class RestResultExtensions
    {
        public static async Task<T> ResolveDataOrThrow<T>(this Task<RestResult<T>> restResultTask)
        {
            var restResult = await restResultTask;

            if (restResult.HasResult)
            {
                return restResult.Result;
            }

            // Reached only when there is no result, so a result that also flags LoginRequired is
            // still returned; awaiting the already completed task again yields the same
            // RestResult.
            await ThrowIfLoginRequired(restResultTask);

            throw new RestException(restResult.RestResultError);
        }

        public static async Task<RestResult<T>> ThrowIfLoginRequired<T>(this Task<RestResult<T>> restResultTask)
        {
            var restResult = await restResultTask;

            if (restResult.LoginRequired)
            {
                throw new LoginRequiredException();
            }

            return restResult;
        }

        public static async Task<ActionResultModel> ToActionResultModel(this Task<RestResult<ApiActivity>> restResultTask, string hasResultMessage)
        {
            var restResult = await restResultTask.ThrowIfLoginRequired();

            if (restResult.HasResult)
            {
                return new ActionResultModel { IsSuccess = true, Message = hasResultMessage };
            }

            return new ActionResultModel
            {
                IsSuccess = false,
                Message = restResult.GetResultErrorsSafe()
            };
        }

        public static string GetResultErrorsSafe<T>(this RestResult<T> restResult)
        {
            // Any null along the chain yields an empty string; messages are joined with single
            // spaces, so "A" and "B" become "A B".
            return restResult?.RestResultError?.Messages?.Select(m => m.Message).Concat(" ") ?? string.Empty;
        }

        public static bool IsConnectionFailure(this WebExceptionStatus webExceptionStatus)
        {
            // Only these five statuses count; any other, such as Timeout, returns false.
            switch (webExceptionStatus)
            {
                case WebExceptionStatus.NameResolutionFailure:
                case WebExceptionStatus.ConnectFailure:
                case WebExceptionStatus.SendFailure:
                case WebExceptionStatus.ConnectionClosed:
                case WebExceptionStatus.KeepAliveFailure:
                    return true;
                default:
                    return false;
            }
        }
    }
}
