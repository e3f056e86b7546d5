using System.Collections.Generic;
using System.Linq;

namespace CalbeLia.Models
{
    public class ProtectionModel
    {
        public List<ProtectedLevelModel> ProtectedLevels { get; set; }
        public List<ProtectionLevelModel> ProtectionLevels { get; set; }

        /// <summary>
        /// Visible levels that protect the computer, in their sequence.
        /// </summary>
        public IEnumerable<ProtectionLevelModel> ProtectionLevelsForProtect =>
            ProtectionLevels.Where(l => l.IsVisible && !l.IsBackupNow).OrderBy(l => l.Sequence);

        /// <summary>
        /// Visible Backup Now levels, in their sequence.
        /// </summary>
        public IEnumerable<ProtectionLevelModel> ProtectionLevelsForBackupNow =>
            ProtectionLevels.Where(l => l.IsVisible && l.IsBackupNow).OrderBy(l => l.Sequence);
    }
}
