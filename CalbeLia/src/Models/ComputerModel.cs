/*
 * A computer as the app shows it, built from an ApiMachine by ToComputerModel.
 */
using System;
using SeltezaRestClient.Services;

namespace CalbeLia.Models
{
    public class ComputerModel
    {
        public int Id { get; set; }
        public string MachineCode { get; set; }
        public string CustomerCode { get; set; }
        public string DisplayName { get; set; }
        public string ProtectionTypeName { get; set; }
        public string VMDisplayName { get; set; }
        public string NetBackupClientName { get; set; }
        public string Location { get; set; }
        public ComputerTrafficLightStatus TrafficLightStatus { get; set; }
        public bool IsInVCloud { get; set; }
        public DateTime? LastSuccessfulBackupDate { get; set; }
        /// <summary>
        /// Either "Org / Vdc / VApp" from the machine's additional data, or empty when it is not in
        /// vCloud or that data is incomplete.
        /// </summary>
        public string VCloudDetailsForDisplay { get; set; }
        /// <summary>
        /// Empty when the customer code has no tenant in the lookup.
        /// </summary>
        public string TenantName { get; set; }
    }
}
