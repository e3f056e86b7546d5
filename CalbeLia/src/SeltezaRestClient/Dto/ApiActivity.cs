/*
 * Bodies and reply shapes for machine actions. ApiActivity is what each action call of
 * ISeltezaRestMachineService returns, and the other classes are the data arguments of its protect,
 * unprotect, backup and restore calls. Only the vCloud and VMware restores carry power-on and
 * network-stripping options; Hyper-V takes just the image id.
 */
using System.Collections.Generic;

namespace SeltezaRestClient.Dto
{
    public class ApiActivity
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }

    public class ApiProtectData
    {
        public int ProtectionLevelId { get; set; }
        public List<string> Paths { get; set; }
    }

    public class ApiBackupData
    {
        public int ProtectionLevelId { get; set; }
        public List<string> Paths { get; set; }
    }

    public class ApiUnprotectData
    {
        public int ProtectionLevelId { get; set; }
    }

    public class ApiRestoreVmVCloudData
    {
        public long BackupImageId { get; set; }
        public bool PowerOn { get; set; }
        public bool StripNetworking { get; set; }
    }

    public class ApiRestoreVmVMwareData
    {
        public long BackupImageId { get; set; }
        public bool PowerOn { get; set; }
        public bool StripNetworking { get; set; }
    }

    public class ApiRestoreVmHyperVData
    {
        public long BackupImageId { get; set; }
    }
}
