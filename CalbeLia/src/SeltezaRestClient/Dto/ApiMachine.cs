/*
 * Plain data shapes for machines, their protection details, backup images and monthly utilisation,
 * carrying only auto-properties with no behaviour. ApiProtected groups ApiProtectedLevel entries
 * under one entity id. Each level pairs an ApiProtectionLevel with the entity it applies to and
 * the ApiPolicy items under it, and each policy may point at an ApiTemplatePolicy.
 */
using System;
using System.Collections.Generic;
using SeltezaRestClient.Services;

namespace SeltezaRestClient.Dto
{
    public class ApiMachine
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
        /// <summary>
        /// Null when no successful backup date is set.
        /// </summary>
        public DateTime? LastSuccessfulBackupDate { get; set; }
        public string AdditionalData { get; set; }
    }

    public class ApiProtected
    {
        public int EntityId { get; set; }
        public IEnumerable<ApiProtectedLevel> ProtectedLevels { get; set; }
    }

    public class ApiProtectedLevel
    {
        public ApiProtectionLevel ProtectionLevel { get; set; }
        public string EntityType { get; set; }
        public int EntityId { get; set; }
        public IEnumerable<ApiPolicy> Policies { get; set; }
    }

    public class ApiPolicy
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<string> Paths { get; set; }
        /// <summary>
        /// Nullable, so a policy can leave this unset rather than true or false.
        /// </summary>
        public bool? IsWithinThreshold { get; set; }
        public ApiTemplatePolicy TemplatePolicy { get; set; }
    }

    public class ApiTemplatePolicy
    {
        public int PolicyTypeId { get; set; }
        public int WarningThresholdHours { get; set; }
        public bool IsFileProtect { get; set; }
        public bool IsImmediate { get; set; }
    }

    public class ApiProtectionLevel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Color { get; set; }
        public bool IsBackupNow { get; set; }
        public bool IsManaged { get; set; }
        public bool IsVisible { get; set; }
        public int Sequence { get; set; }
        public bool SupportsFileProtect { get; set; }
        public bool SupportsSingleClientBackupNow { get; set; }
    }

    /// <summary>
    /// Sizes are 64-bit byte counts, so values beyond the int range of about 2 GB fit, and
    /// transferred and image sizes are kept separately.
    /// </summary>
    public class ApiBackupImage
    {
        /// <summary>
        /// A long id, unlike the int ids of the other shapes.
        /// </summary>
        public long Id { get; set; }
        public long TransferredSizeBytes { get; set; }
        public long ImageSizeBytes { get; set; }
        public DateTime BackupTime { get; set; }
        public string Location { get; set; }
        public int BackupTypeId { get; set; }
        public string PolicyName { get; set; }
        public int PolicyTypeId { get; set; }
    }

    /// <summary>
    /// Each entry pairs a Date with two byte totals held as long.
    /// </summary>
    public class ApiMachineUtilisationMonth
    {
        public DateTime Date { get; set; }
        public long EndTotalTransferredSizeBytes { get; set; }
        public long EndTotalImageSizeBytes { get; set; }
    }
}
