// Stand-in for the backup service's REST API: the data it serves, loaded from data.json and kept in memory.
using System.Text.Json;

namespace Server
{
    public class Store
    {
        public SystemSettings SystemSettings { get; set; }
        public List<User> Users { get; set; }
        public List<Tenant> Tenants { get; set; }
        public List<ProtectionLevel> ProtectionLevels { get; set; }
        public List<Machine> Machines { get; set; }
        /// <summary>Copies of a listed machine, so the list has pages to turn.</summary>
        public List<Fleet> Fleets { get; set; } = new();
        public List<Activity> Activities { get; } = new();
        public Dictionary<string, User> Tokens { get; } = new();
        public long NextId { get; set; }

        public static Store Load(string path)
        {
            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web) { ReadCommentHandling = JsonCommentHandling.Skip };
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options);
            foreach (var fleet in store.Fleets)
            {
                var template = store.Machines.Single(m => m.Id == fleet.TemplateId);
                for (var i = 1; i <= fleet.Count; i++)
                {
                    var copy = JsonSerializer.Deserialize<Machine>(JsonSerializer.Serialize(template, options), options);
                    copy.Id = store.Machines.Max(m => m.Id) + 1;
                    copy.DisplayName = $"{template.DisplayName}-{i:00}";
                    copy.MachineCode = $"{template.MachineCode}-{i:00}";
                    copy.LastSuccessfulBackupDate = template.LastSuccessfulBackupDate?.AddHours(-i);
                    store.Machines.Add(copy);
                }
            }
            // Policies and backup images get ids of their own, unique across the store.
            foreach (var machine in store.Machines)
            {
                machine.ProtectedLevels.SelectMany(l => l.Policies).ToList().ForEach(p => p.Id = (int)++store.NextId);
                machine.BackupImages.ForEach(b => b.Id = ++store.NextId);
            }
            return store;
        }

        public ProtectionLevel Level(int id) => ProtectionLevels.SingleOrDefault(l => l.Id == id);
    }

    public record SystemSettings(string BackupSizeType, bool ShowConsumptionTotalTile, bool ShowDashboard);
    public record User(string Username, string Password, string DisplayName, bool IsMsp, string CustomerCode);
    public record Tenant(int TenantId, string CustomerCode, string Name, bool IsActive);
    public record Fleet(int TemplateId, int Count);
    public record Activity(int Id, string Description);
    public record TemplatePolicy(int Id, string Name, int PolicyTypeId, int WarningThresholdHours, bool IsFileProtect, bool IsImmediate);
    public record UtilisationMonth(DateTime Date, long EndTotalTransferredSizeBytes, long EndTotalImageSizeBytes);

    public class ProtectionLevel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Color { get; set; }
        public bool IsBackupNow { get; set; }
        public bool IsManaged { get; set; }
        public bool IsVisible { get; set; } = true;
        public int Sequence { get; set; }
        public bool SupportsFileProtect { get; set; }
        public bool SupportsSingleClientBackupNow { get; set; }
        public List<TemplatePolicy> TemplatePolicies { get; set; } = new();
    }

    public class Machine
    {
        public int Id { get; set; }
        public string MachineCode { get; set; }
        public string CustomerCode { get; set; }
        public string DisplayName { get; set; }
        public string ProtectionTypeName { get; set; }
        public string VMDisplayName { get; set; }
        public string NetBackupClientName { get; set; }
        public string Location { get; set; }
        public bool IsInVCloud { get; set; }
        public DateTime? LastSuccessfulBackupDate { get; set; }
        public string AdditionalData { get; set; }
        public List<ProtectedLevel> ProtectedLevels { get; set; } = new();
        public List<BackupImage> BackupImages { get; set; } = new();
        public List<UtilisationMonth> UtilisationMonths { get; set; } = new();

        /// <summary>Unprotected without levels, Attention when a policy is past its threshold, else Protected.</summary>
        public string TrafficLightStatus =>
            ProtectedLevels.Count == 0 ? "UnProtected"
            : ProtectedLevels.SelectMany(l => l.Policies).Any(p => p.IsWithinThreshold == false) ? "Attention"
            : "Protected";
    }

    public class ProtectedLevel
    {
        public int ProtectionLevelId { get; set; }
        /// <summary>"Machine" when set on the machine itself, "Customer" when it comes from the machine's tenant.</summary>
        public string EntityType { get; set; } = "Machine";
        public List<Policy> Policies { get; set; } = new();
    }

    public class Policy
    {
        public int Id { get; set; }
        public int TemplatePolicyId { get; set; }
        public List<string> Paths { get; set; } = new();
        public bool? IsWithinThreshold { get; set; }
    }

    public class BackupImage
    {
        public long Id { get; set; }
        public long TransferredSizeBytes { get; set; }
        public long ImageSizeBytes { get; set; }
        public DateTime BackupTime { get; set; }
        public string Location { get; set; }
        public int BackupTypeId { get; set; }
        public string PolicyName { get; set; }
        public int PolicyTypeId { get; set; }
    }
}
