/*
 * Collects everything one computer's detail view binds to: the computer, its protection, its
 * backup images, used bytes and a health value. The health value is exposed as three booleans so
 * views can bind to them directly.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CalbeLia.Models
{
    public class ComputerDetailModel
    {
        public ComputerModel Computer { get; set; }
        public ProtectionModel Protection { get; set; }
        public bool ShowConsumedCapacityTile { get; set; }
        public ComputerHealth ComputerHealth { get; set; }
        public ObservableCollection<BackupImageModel> BackupImages { get; set; }
        public ByteValue UsedBytes { get; set; }

        /// <summary>
        /// Filtered anew on every read, so it follows changes to BackupImages. It throws if
        /// BackupImages is null.
        /// </summary>
        public IEnumerable<BackupImageModel> RestorableBackupImages => BackupImages.Where(b => b.IsRestorable);

        /// <summary>
        /// For the enum's three named values, exactly one of these three flags is true.
        /// </summary>
        public bool IsComputerHealthHealthy => ComputerHealth == ComputerHealth.Healthy;
        public bool IsComputerHealthWarning => ComputerHealth == ComputerHealth.Warning;
        public bool IsComputerHealthAttention => ComputerHealth == ComputerHealth.Attention;
    }

    public enum ComputerHealth
    {
        Healthy,
        Warning,
        Attention
    }
}
