// Stand-in for the backup service's REST API: serves the routes SeltezaRestClient calls from data.json held in memory.
//
// Routes (all but sign-in answer 401 without "Authorization: Bearer <token>"; errors are {"messages":[{"message":"..."}]}):
//   POST /api/auth/signin                    {Username, Password}                 -> {Token}
//   GET  /api/users/current                                                       -> {Username, DisplayName, IsMsp}
//   GET  /api/tenants                                                             -> [{TenantId, CustomerCode, Name, IsActive}]
//   GET  /api/system/settings                                                     -> {BackupSizeType, ShowConsumptionTotalTile, ShowDashboard}
//   GET  /api/dashboard                                                           -> {ComputerCount, ConsumedCapacityBytes, Green/Amber/RedTrafficLight, LastUpdated}
//   GET  /api/machines?pageIndex=1&pageSize=50&orderBy=name|lastBackup&ascending=true|false
//                     [&trafficLight=protected|unprotected|attention][&customerCode=C][&search=TEXT]
//                                                                                 -> {TotalCount, Items:[machine]}
//   GET  /api/machines/protected?ids=1&ids=2                                      -> [{EntityId, ProtectedLevels}]
//   GET  /api/machines/{id}                                                       -> {Machine, Protected, ProtectionLevels, BackupImages, UtilisationMonths}
//   POST /api/machines/{id}/protect          {ProtectionLevelId, Paths}           -> {Id, Description}
//   POST /api/machines/{id}/unprotect        {ProtectionLevelId}                  -> {Id, Description}
//   POST /api/machines/{id}/backup           {ProtectionLevelId, Paths}           -> {Id, Description}
//   POST /api/machines/{id}/restore/vcloud   {BackupImageId, PowerOn, StripNetworking} -> {Id, Description}
//   POST /api/machines/{id}/restore/vmware   {BackupImageId, PowerOn, StripNetworking} -> {Id, Description}
//   POST /api/machines/{id}/restore/hyperv   {BackupImageId}                      -> {Id, Description}
//
// Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--data FILE]
// Each activity that protect, unprotect, backup or restore records is printed, one line, on standard output.
using System.Security.Cryptography;

namespace Server
{
    public static class Program
    {
        private const int VMwarePolicyType = 40, HyperVPolicyType = 41;

        public static void Main(string[] args) => Build(args).Run();

        /// <summary>Builds the server from command-line arguments (--urls, --data); the caller starts it.</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();
            var store = Store.Load(app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
            var gate = new SemaphoreSlim(1);

            // One request at a time, and every route but sign-in needs a token it issued.
            app.Use(async (context, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    User user = null;
                    var header = context.Request.Headers.Authorization.ToString();
                    if (context.Request.Path != "/api/auth/signin"
                        && !(header.StartsWith("Bearer ") && store.Tokens.TryGetValue(header.Substring(7), out user)))
                    {
                        await Fail(401, "Please sign in.").ExecuteAsync(context);
                        return;
                    }
                    context.Items["user"] = user;
                    await next();
                }
                finally
                {
                    gate.Release();
                }
            });

            app.MapPost("/api/auth/signin", (SignIn body) =>
            {
                if (string.IsNullOrWhiteSpace(body.Username) || string.IsNullOrEmpty(body.Password))
                {
                    return Fail(400, "Please enter a username and password.");
                }
                var user = store.Users.SingleOrDefault(u => u.Username.Equals(body.Username.Trim(), StringComparison.OrdinalIgnoreCase));
                if (user == null || user.Password != body.Password)
                {
                    return Fail(400, "The username or password is incorrect.");
                }
                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
                store.Tokens[token] = user;
                return Results.Ok(new { Token = token });
            });

            app.MapGet("/api/users/current", (HttpContext context) =>
            {
                var user = UserOf(context);
                return new { user.Username, user.DisplayName, user.IsMsp };
            });

            app.MapGet("/api/tenants", (HttpContext context) =>
                store.Tenants.Where(t => Sees(UserOf(context), t.CustomerCode)));

            app.MapGet("/api/system/settings", () => store.SystemSettings);

            app.MapGet("/api/dashboard", (HttpContext context) =>
            {
                var machines = Visible(context).ToList();
                var transferred = store.SystemSettings.BackupSizeType == "TransferredSize";
                return new
                {
                    ComputerCount = machines.Count,
                    ConsumedCapacityBytes = machines
                        .Select(m => m.UtilisationMonths.OrderByDescending(u => u.Date).FirstOrDefault())
                        .Where(u => u != null)
                        .Sum(u => transferred ? u.EndTotalTransferredSizeBytes : u.EndTotalImageSizeBytes),
                    GreenTrafficLight = machines.Count(m => m.TrafficLightStatus == "Protected"),
                    AmberTrafficLight = machines.Count(m => m.TrafficLightStatus == "UnProtected"),
                    RedTrafficLight = machines.Count(m => m.TrafficLightStatus == "Attention"),
                    LastUpdated = DateTime.UtcNow
                };
            });

            app.MapGet("/api/machines", (HttpContext context, int pageIndex, int pageSize, string orderBy, bool? ascending,
                string trafficLight, string customerCode, string search) =>
            {
                if (pageIndex < 1 || pageSize < 1)
                {
                    return Fail(400, "pageIndex and pageSize start at 1.");
                }
                if (orderBy != null && orderBy != "name" && orderBy != "lastBackup")
                {
                    return Fail(400, $"Unknown orderBy '{orderBy}'.");
                }
                var machines = Visible(context)
                    .Where(m => trafficLight == null || m.TrafficLightStatus.Equals(trafficLight, StringComparison.OrdinalIgnoreCase))
                    .Where(m => string.IsNullOrEmpty(customerCode) || m.CustomerCode.Equals(customerCode, StringComparison.OrdinalIgnoreCase))
                    .Where(m => string.IsNullOrEmpty(search) || m.DisplayName.Contains(search, StringComparison.OrdinalIgnoreCase))
                    .ToList();
                var ordered = orderBy == "lastBackup"
                    ? (ascending == false ? machines.OrderByDescending(m => m.LastSuccessfulBackupDate) : machines.OrderBy(m => m.LastSuccessfulBackupDate))
                    : (ascending == false ? machines.OrderByDescending(m => m.DisplayName, StringComparer.OrdinalIgnoreCase) : machines.OrderBy(m => m.DisplayName, StringComparer.OrdinalIgnoreCase));
                var page = ordered.ThenBy(m => m.Id).Skip((pageIndex - 1) * pageSize).Take(pageSize);
                return Results.Ok(new { TotalCount = machines.Count, Items = page.Select(ApiMachine) });
            });

            app.MapGet("/api/machines/protected", (HttpContext context, int[] ids) =>
                Visible(context).Where(m => ids.Contains(m.Id)).Select(m => ApiProtected(store, m)));

            app.MapGet("/api/machines/{id:int}", (HttpContext context, int id) =>
                Act(context, id, machine => Results.Ok(new
                {
                    Machine = ApiMachine(machine),
                    Protected = ApiProtected(store, machine),
                    ProtectionLevels = store.ProtectionLevels,
                    machine.BackupImages,
                    machine.UtilisationMonths
                })));

            app.MapPost("/api/machines/{id:int}/protect", (HttpContext context, int id, LevelRequest body) =>
                Act(context, id, machine =>
                {
                    var level = store.Level(body.ProtectionLevelId);
                    if (level == null)
                    {
                        return Fail(404, $"Protection level {body.ProtectionLevelId} was not found.");
                    }
                    if (machine.ProtectedLevels.Any(l => l.ProtectionLevelId == level.Id))
                    {
                        return Fail(400, $"{machine.DisplayName} is already protected by {level.Name}.");
                    }
                    var paths = body.Paths ?? new List<string>();
                    if (level.SupportsFileProtect && paths.Count == 0)
                    {
                        return Fail(400, $"{level.Name} needs at least one path.");
                    }
                    machine.ProtectedLevels.Add(new ProtectedLevel
                    {
                        ProtectionLevelId = level.Id,
                        Policies = level.TemplatePolicies.Select(t => new Policy
                        {
                            Id = (int)++store.NextId,
                            TemplatePolicyId = t.Id,
                            Paths = t.IsFileProtect ? paths : new List<string>()
                        }).ToList()
                    });
                    return Record(store, $"Protect {machine.DisplayName} with {level.Name}");
                }));

            app.MapPost("/api/machines/{id:int}/unprotect", (HttpContext context, int id, LevelRequest body) =>
                Act(context, id, machine =>
                {
                    var protectedLevel = machine.ProtectedLevels.FirstOrDefault(l => l.ProtectionLevelId == body.ProtectionLevelId);
                    if (protectedLevel == null)
                    {
                        return Fail(404, $"{machine.DisplayName} is not protected by level {body.ProtectionLevelId}.");
                    }
                    if (protectedLevel.EntityType != "Machine")
                    {
                        return Fail(400, "Only protection set on the machine itself can be removed.");
                    }
                    machine.ProtectedLevels.Remove(protectedLevel);
                    return Record(store, $"Unprotect {machine.DisplayName} from {store.Level(body.ProtectionLevelId)?.Name}");
                }));

            app.MapPost("/api/machines/{id:int}/backup", (HttpContext context, int id, LevelRequest body) =>
                Act(context, id, machine =>
                {
                    var level = store.Level(body.ProtectionLevelId);
                    if (level == null)
                    {
                        return Fail(404, $"Protection level {body.ProtectionLevelId} was not found.");
                    }
                    var latest = machine.BackupImages.OrderByDescending(b => b.BackupTime).FirstOrDefault();
                    var policy = level.TemplatePolicies.FirstOrDefault();
                    machine.LastSuccessfulBackupDate = DateTime.UtcNow;
                    machine.BackupImages.Add(new BackupImage
                    {
                        Id = ++store.NextId,
                        BackupTime = machine.LastSuccessfulBackupDate.Value,
                        TransferredSizeBytes = latest?.TransferredSizeBytes ?? 0,
                        ImageSizeBytes = latest?.ImageSizeBytes ?? 0,
                        Location = latest?.Location ?? machine.Location,
                        BackupTypeId = 1,
                        PolicyName = policy?.Name ?? level.Name,
                        PolicyTypeId = policy?.PolicyTypeId ?? 0
                    });
                    return Record(store, $"Backup {machine.DisplayName} with {level.Name}");
                }));

            app.MapPost("/api/machines/{id:int}/restore/{target}", (HttpContext context, int id, string target, RestoreRequest body) =>
                Act(context, id, machine =>
                {
                    var image = machine.BackupImages.SingleOrDefault(b => b.Id == body.BackupImageId);
                    if (image == null)
                    {
                        return Fail(404, $"Backup image {body.BackupImageId} of {machine.DisplayName} was not found.");
                    }
                    var problem = target switch
                    {
                        "vcloud" when !machine.IsInVCloud => $"{machine.DisplayName} is not in vCloud.",
                        "vmware" when image.PolicyTypeId != VMwarePolicyType => "The image is not a VMware backup.",
                        "hyperv" when image.PolicyTypeId != HyperVPolicyType => "The image is not a Hyper-V backup.",
                        "vcloud" or "vmware" or "hyperv" => null,
                        _ => $"Unknown restore target '{target}'."
                    };
                    return problem != null
                        ? Fail(400, problem)
                        : Record(store, $"Restore {machine.DisplayName} from {image.BackupTime:u} to {target}"
                                        + (body.PowerOn ? ", powered on" : "") + (body.StripNetworking ? ", networking stripped" : ""));
                }));

            return app;

            User UserOf(HttpContext context) => (User)context.Items["user"];

            IEnumerable<Machine> Visible(HttpContext context) => store.Machines.Where(m => Sees(UserOf(context), m.CustomerCode));

            IResult Act(HttpContext context, int id, Func<Machine, IResult> action)
            {
                var machine = Visible(context).SingleOrDefault(m => m.Id == id);
                return machine == null ? Fail(404, $"Machine {id} was not found.") : action(machine);
            }
        }

        private static bool Sees(User user, string customerCode) =>
            user.IsMsp || string.Equals(user.CustomerCode, customerCode, StringComparison.OrdinalIgnoreCase);

        private static IResult Fail(int status, string message) =>
            Results.Json(new { messages = new[] { new { message } } }, statusCode: status);

        private static IResult Record(Store store, string description)
        {
            var activity = new Activity(store.Activities.Count + 1, description);
            store.Activities.Add(activity);
            Console.WriteLine($"activity {activity.Id}: {description}");
            return Results.Ok(activity);
        }

        private static object ApiMachine(Machine m) => new
        {
            m.Id, m.MachineCode, m.CustomerCode, m.DisplayName, m.ProtectionTypeName, m.VMDisplayName, m.NetBackupClientName,
            m.Location, m.TrafficLightStatus, m.IsInVCloud, m.LastSuccessfulBackupDate, m.AdditionalData
        };

        private static object ApiProtected(Store store, Machine m) => new
        {
            EntityId = m.Id,
            ProtectedLevels = m.ProtectedLevels.Select(pl =>
            {
                var level = store.Level(pl.ProtectionLevelId);
                return new
                {
                    ProtectionLevel = level,
                    pl.EntityType,
                    EntityId = pl.EntityType == "Machine" ? m.Id : store.Tenants.Single(t => t.CustomerCode == m.CustomerCode).TenantId,
                    Policies = pl.Policies.Select(p =>
                    {
                        var template = level.TemplatePolicies.Single(t => t.Id == p.TemplatePolicyId);
                        return new { p.Id, template.Name, p.Paths, p.IsWithinThreshold, TemplatePolicy = template };
                    })
                };
            })
        };

        public record SignIn(string Username, string Password);
        public record LevelRequest(int ProtectionLevelId, List<string> Paths);
        public record RestoreRequest(long BackupImageId, bool PowerOn, bool StripNetworking);
    }
}
