/*
 * Settings that choose which backup size to report and whether the consumption tile and dashboard
 * show.
 */
namespace CalbeLia.Models
{
    public class SystemSettingsModel
    {
        public BackupSizeType BackupSizeType { get; set; }
        public bool ShowConsumptionTotalTile { get; set; }
        public bool ShowDashboard { get; set; }
    }

    public enum BackupSizeType
    {
        ImageSize,
        TransferredSize
    }
}
