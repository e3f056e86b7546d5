/*
 * Reports a handled exception, with optional extra properties, to App Center Crashes. It returns a
 * completed task because TrackError itself returns nothing to wait on.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;

namespace CalbeLia.Services.System
{
    public class AppReportingService : IAppReportingService
    {
        public Task TrackError(Exception ex, IDictionary<string, string> properties = null)
        {
            Crashes.TrackError(ex, properties);
            return Task.CompletedTask;
        }
    }
}
