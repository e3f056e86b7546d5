/*
 * JSON shapes for a user, a tenant, the system settings and the dashboard totals. These are the
 * raw forms behind UserModel, TenantModel, SystemSettingsModel and DashboardModel, with the same
 * fields except where types differ.
 */
using System;

namespace SeltezaRestClient.Dto
{
    public class ApiUser
    {
        public string Username { get; set; }
        public string DisplayName { get; set; }
        public bool IsMsp { get; set; }
    }

    public class ApiTenant
    {
        public int TenantId { get; set; }
        public string CustomerCode { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }

    public class ApiSystemSettings
    {
        /// <summary>"ImageSize" or "TransferredSize".</summary>
        public string BackupSizeType { get; set; }
        public bool ShowConsumptionTotalTile { get; set; }
        public bool ShowDashboard { get; set; }
    }

    public class ApiDashboard
    {
        public long ComputerCount { get; set; }
        /// <summary>
        /// A plain byte count, where DashboardModel holds its capacity as a ByteValue.
        /// </summary>
        public long ConsumedCapacityBytes { get; set; }
        public long GreenTrafficLight { get; set; }
        public long AmberTrafficLight { get; set; }
        public long RedTrafficLight { get; set; }
        public DateTime LastUpdated { get; set; }
    }
}
