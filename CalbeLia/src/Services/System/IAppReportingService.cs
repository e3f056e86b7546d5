/*
 * Contract for reporting a handled exception with optional string properties.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CalbeLia.Services.System
{
    public interface IAppReportingService
    {
        Task TrackError(Exception ex, IDictionary<string, string> properties = null);
    }
}
