/*
 * Pairs a computer with the one backup image chosen for a VM restore.
 */
namespace CalbeLia.Models
{
    public class ComputerRestoreVMModel
    {
        public ComputerModel Computer { get; set; }
        public BackupImageModel BackupImage { get; set; }
    }
}
