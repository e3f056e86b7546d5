/*
 * One protection level: name, description, colour text, its order by Sequence, and flags for the
 * actions and features it allows.
 */
namespace CalbeLia.Models
{
    public class ProtectionLevelModel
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
}
