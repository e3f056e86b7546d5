using System;

namespace CalbeLia.Models
{
    public class BackupImageModel
    {
        public long Id { get; set; }
        public long SizeBytes { get; set; }
        public DateTime BackupTime { get; set; }
        public string Location { get; set; }
        public int BackupTypeId { get; set; }
        public string PolicyName { get; set; }
        public int PolicyTypeId { get; set; }

        /// <summary>
        /// Only VMware (policy type 40) and Hyper-V (41) images can be restored as a VM.
        /// </summary>
        public bool IsRestorable => PolicyTypeId == 40 || PolicyTypeId == 41;
    }
}
