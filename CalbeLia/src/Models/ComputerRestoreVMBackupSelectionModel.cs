/*
 * Pairs a computer with a sequence of its backup images to choose from.
 */
using System.Collections.Generic;

namespace CalbeLia.Models
{
    public class ComputerRestoreVMBackupSelectionModel
    {
        public ComputerModel Computer { get; set; }
        public IEnumerable<BackupImageModel> BackupImages { get; set; }
    }
}
