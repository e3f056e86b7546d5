/*
 * Runs whole user journeys: PhoneRun starts the app on a device folder, feeds it a list of steps
 * against a TestServer on a free port and returns one screen text per step, with s[0] as the start
 * screen. A Func<Task> step runs at its place in the list and adds no screen, so in the dashboard
 * test s[6] comes after Sign In and s[7] already comes after Refresh. What the app saves lives
 * under Device, so a second Phone call in one test is the next start of the same app. Serve swaps
 * the server for one that reads an edited data.json, and DisposeAsync stops whichever server is
 * still running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json;
using System.Threading.Tasks;
using CalbeLia.Services.Startup;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace CalbeLia.Tests
{
    /// <summary>
    /// One test a job: the app started on the stand-in phone as the README starts it, against the stand-in
    /// server on a free port, driven by the phone's own commands. Screen s[0] is the start, s[i] the one after step i.
    /// </summary>
    public class JobTests : IAsyncLifetime
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own empty folder for
        /// the device, the edited data file and the QR images. DisposeAsync deletes it recursively.
        /// </summary>
        private readonly string work = Directory.CreateTempSubdirectory("calbelia-jobs-").FullName;
        /// <summary>
        /// Null once a test has stopped it, so DisposeAsync does not dispose it twice. Serve
        /// replaces it mid-test and StopServer clears it.
        /// </summary>
        private TestServer server;
        /// <summary>
        /// Set only when a test builds the server program itself at a fixed address. DisposeAsync
        /// stops it after server.
        /// </summary>
        private WebApplication restarted;

        /// <summary>
        /// Every Phone and SignedIn run uses this one folder, which is how a later start sees the
        /// EULA acceptance, the saved sign-in or the settings an earlier run left.
        /// </summary>
        private string Device => Path.Combine(work, "phone");

        public async Task InitializeAsync() => server = await TestServer.StartAsync();

        public async Task DisposeAsync()
        {
            if (server != null) await server.DisposeAsync();
            if (restarted != null) await restarted.DisposeAsync();
            Directory.Delete(work, true);
        }

        [Fact]
        public async Task FirstStartShowsTheEula_AndOnceAcceptedTheNextStartGoesToSignIn()
        {
            // Tap Accept is step 1, so s[1] is the screen after accepting.
            var s = await Phone("tap Accept");
            Assert.StartsWith("== EulaView ==", s[0]);
            Assert.Contains("web: " + AppSettings.EulaPdfUrl, s[0]);
            Assert.StartsWith("== LoginView ==", s[1]);

            // A second start on the same folder skips the EULA, because the acceptance was saved
            // there.
            Assert.StartsWith("== LoginView ==", (await Phone())[0]);
        }

        [Fact]
        public async Task SignInByTyping_SaysWhatIsWrong_AndASignInTheServerForgotIsPrefilledNextStart()
        {
            // Step 3 taps Sign In with empty fields, step 7 with a wrong password and step 9 with
            // the right one. The asserts read those three screens.
            var s = await Phone("tap Accept", "tap Enter Login Details", "tap Sign In",
                $"type \"Server address\" {server.BaseUrl}", "type Username msp", "type Password wrong", "tap Sign In",
                "type Password Msp-Pass1", "tap Sign In");
            Assert.Contains("Please enter the server address, username and password.", s[3]);
            Assert.Contains("The username or password is incorrect.", s[7]);
            Assert.StartsWith("== DashboardView", s[9]);

            // A restarted server has forgotten the token: the next start gets a 401 and goes back to sign-in.
            var url = server.BaseUrl;
            await server.DisposeAsync();
            server = null;
            // Built straight from the server program at the same URL, because the saved address
            // must still reach a server. server was nulled just before, so DisposeAsync skips the
            // one already stopped.
            restarted = Server.Program.Build(new[] { "--urls", url, "--data", Path.Combine(AppContext.BaseDirectory, "data.json") });
            await restarted.StartAsync();
            s = await Phone("type Password Msp-Pass1", "tap Sign In");
            Assert.StartsWith("== LoginView ==", s[0]);
            // The address and username come back from the saved sign-in, while the password stays
            // empty.
            Assert.Contains($"[Server address: {url}]\n[Username: msp]\n[Password: ]", s[0]);
            Assert.StartsWith("== DashboardView", s[2]);
        }

        [Fact]
        public async Task SignInByQrCode_AsksForTheCamera_FillsTheFields_AndToastsWhatItCannotUse()
        {
            // QrPng writes a PNG holding the given text. One image carries the JSON the scanner
            // reads for address and user; the other holds plain text it cannot use.
            var code = PhoneRun.QrPng(Path.Combine(work, "code.png"), $"{{\"ApiUrl\":\"{server.BaseUrl}\",\"UserId\":\"acme\"}}");
            var other = PhoneRun.QrPng(Path.Combine(work, "other.png"), "not a sign-in code");
            // Denying the camera at step 3 gives a toast. The second Scan QR Code tap asks again,
            // and step 5 allows it, after which scanning starts.
            var s = await Phone("tap Accept", "tap Scan QR Code", "camera deny", "tap Scan QR Code", "camera allow",
                $"scan {other}", "tap Scan QR Code", $"scan {code}", "type Password Acme-Pass1", "tap Sign In");
            Assert.Contains("permission: allow Camera?", s[2]);
            Assert.Contains("toast: Camera permissions must be enabled in order to scan QR Codes", s[3]);
            Assert.Contains("(camera: scanning)", s[5]);
            Assert.Contains("toast: Unrecognized QR code.", s[6]);
            Assert.Contains("(camera: scanning)", s[7]);
            Assert.Contains($"[Server address: {server.BaseUrl}]\n[Username: acme]\n[Password: ]", s[8]);
            // The acme user sees 35 computers, where msp sees 62.
            Assert.Contains("Computers\n35\n", s[10]);

            // A separate folder and true as the second argument run a fresh tablet install, so the
            // EULA and the camera permission come up again. The filled login is s[4], after the
            // scan.
            s = await PhoneRun.Run(Path.Combine(work, "tablet"), true, "tap Accept", "tap Scan QR Code", "camera allow", $"scan {code}");
            Assert.StartsWith("== LoginTabletView ==", s[4]);
            Assert.Contains($"[Server address: {server.BaseUrl}]\n[Username: acme]", s[4]);
        }

        [Fact]
        public async Task MainPage_MenuShowsTheUserAndTheItemsTheSettingsAllow_AndSignsOut()
        {
            // Serve must come before SignedIn: it restarts the server on a new port, and SignIn()
            // reads server.BaseUrl when it builds the steps.
            await Serve(json => json.Replace("\"showDashboard\": true", "\"showDashboard\": false"));
            var s = await SignedIn("menu", "tap Sign out");
            // With the dashboard switched off, signing in lands on the computer list at s[6].
            Assert.StartsWith("== ComputerListView: Computers", s[6]);
            Assert.Contains("-- menu --\n{f007}\nMorgan Price (MSP)\n* {f108} | Computers\n* {f05a} | About\n* {f2f5} | Sign out\n-- end of menu --", s[7]);
            Assert.StartsWith("== LoginView ==", s[8]);

            // After signing out, the next start shows the login page without going through the
            // EULA again.
            Assert.Contains("(Enter Login Details)", (await Phone())[0]);
        }

        [Fact]
        public async Task DashboardCountsTheMachines_RefreshesAndOpensTheListFilteredByATile()
        {
            // ProtectOnServer protects machine 4 between Sign In and Refresh without adding a
            // screen. s[6] shows 34 protected and 16 unprotected; s[7], after Refresh, shows 35
            // and 15, as machine 4 moves from one count to the other.
            var s = await SignedIn(ProtectOnServer(4), "tap Refresh", "tap Unprotected");
            Assert.Contains("Computers\n62\n", s[6]);
            Assert.Contains("Consumed\n4.39 TB\n", s[6]);
            Assert.Contains("Protected\n34\n", s[6]);
            Assert.Contains("Unprotected\n16\n", s[6]);
            Assert.Contains("Attention\n12\n", s[6]);
            Assert.Contains("Last updated now", s[6]);
            Assert.Contains("Protected\n35\n", s[7]);
            Assert.Contains("Unprotected\n15\n", s[7]);
            // Tapping the Unprotected tile opens the list filtered to those 15 machines.
            Assert.Contains("15 computers", s[8]);
            Assert.Equal(15, Rows(s[8]).Count(r => r.StartsWith("* {f071} | gx-test03")));
        }

        [Fact]
        public async Task ComputerList_PagesSearchesFiltersSortsByTenantAndRefreshes()
        {
            // Screens: s[7] is the list, s[9] the search result, s[10] the Unprotected filter, and
            // s[11] and s[12] the two Last backup taps. s[14] is the tenant popup and s[16] the
            // filtered list. ProtectOnServer adds no screen, so s[17] follows the pull.
            var s = await SignedIn("tap Computers", "type Search gx-", "tap {f0b0}", "tap Unprotected", "tap Last backup", "tap Last backup",
                "type Search", "tap Tenant", "tap Acme Corporation", "tap OK", ProtectOnServer(4), "pull");
            // 50 a page: the second page came in when the last row showed.
            Assert.Contains("62 computers", s[7]);
            // 62 names means both pages loaded: 50 plus 12.
            Assert.Equal(62, Names(s[7]).Length);
            // The names must already be in case-insensitive order, checked against a sorted copy.
            Assert.Equal(Names(s[7]).OrderBy(n => n, StringComparer.OrdinalIgnoreCase), Names(s[7]));
            // The search waits 500 ms after typing: its result is read a command later.
            Assert.Contains("27 computers", s[9]);
            Assert.All(Names(s[9]), n => Assert.StartsWith("gx-", n));
            // Unprotected on top of the gx- search leaves the 15 gx-test03 machines.
            Assert.All(Rows(s[10]), r => Assert.StartsWith("* {f071} | gx-test03", r));
            Assert.Equal(15, Rows(s[10]).Length);
            // The two Last backup taps give opposite orders: gx-test03-14 leads one order and
            // closes the other.
            Assert.Equal(("gx-test03-14", "gx-test03"), (Names(s[11])[0], Names(s[11])[^1]));
            Assert.Equal(("gx-test03", "gx-test03-14"), (Names(s[12])[0], Names(s[12])[^1]));
            Assert.Contains("Descending", s[12]);
            Assert.Equal(new[] { "* {f10c} | Acme Corporation", "* {f10c} | Globex Ltd" }, Rows(s[14]));
            // The chosen tenant together with Unprotected leaves a single machine. After
            // ProtectOnServer, the pull shows 0 computers.
            Assert.Equal(new[] { "acme-laptop07" }, Names(s[16]));
            Assert.Contains("0 computers", s[17]);
        }

        [Fact]
        public async Task TabletList_ShowsTheChosenComputerBesideTheList_AndActsOnIt()
        {
            // true selects the tablet layout, where the chosen computer's details and the list
            // share one screen, s[8].
            var s = await PhoneRun.Run(Device, true, SignIn().Concat(new object[] { "tap Computers", "tap gx-dc01", "tap Backups", "tap Protect",
                "tap Hyper-V Daily", "tap OK", "tap gx-dc01", "tap Protection", "tap {f0b0}", "tap Tenant", "tap Acme Corporation", "tap OK" }).ToArray());
            Assert.StartsWith("== LoginTabletView ==", s[5]);
            Assert.StartsWith("== ComputerListTabletView: Computers  [Protect]  [Backup Now]  [Restore VM]  [Refresh] ==", s[8]);
            Assert.Contains("62 computers", s[8]);
            Assert.Contains("\ngx-dc01\nVMware\n", s[8]);
            Assert.Contains("* {f058} | Silver (Customer) | Weekly VMware image, kept 8 weeks | {f054}", s[8]);
            Assert.Contains("* 06/08/2025 06:00:00 | Weekly VMware image | User Backup | 42.95 GB | VMware", s[9]);
            // Protect in the tablet view opens its page at s[10], and choosing a level then OK
            // submits at s[12]. Tapping the computer again at step 13 and opening Protection shows
            // the new level.
            Assert.StartsWith("== ComputerProtectView ==", s[10]);
            Assert.Contains("toast: Protect request has been submitted", s[12]);
            Assert.Contains("| Hyper-V Daily | Daily Hyper-V image |", s[14]);
            // The tenant chosen in the popup filters the tablet's list.
            Assert.Contains("35 computers", s[18]);
        }

        [Fact]
        public async Task ComputerDetails_ShowHeaderHealthCapacityLastBackupAndTheThreeTabs()
        {
            // s[8] is the details page of acme-fs01, s[9] the Backups tab and s[10] the Details
            // tab.
            var s = await SignedIn("tap Computers", "tap acme-fs01", "tap Backups", "tap Details");
            Assert.StartsWith("== ComputerDetailsView: Computer  [Protect]  [Backup Now]  [Restore VM]  [Refresh] ==", s[8]);
            // The 120 GB matches the 120000000000 bytes in the latest usage month that
            // RestClientTests reads for this machine.
            Assert.Contains("acme-fs01\nVMware\n{f058}\nProtected\nBackup health is good\n{f1c0}\n120 GB\n10 Jun 2025\n", s[8]);
            Assert.Equal(new[] { "* {f058} | Gold | Daily VMware image, kept 30 days | {f054}" }, Rows(s[8]));
            Assert.Contains("(fab plus.png)", s[8]);
            Assert.Equal(new[]
            {
                "* 06/10/2025 02:00:00 | User Backup | - 53.69 GB | Daily VMware image | VMware",
                "* 06/01/2025 02:00:00 | Differential | - 51.54 GB | Daily VMware image | VMware"
            }, Rows(s[9]));
            Assert.Contains("Machine code\nACME-FS01\nTenant\nAcme Corporation\n", s[10]);
            Assert.Contains("vCloud\nAcme / London-VDC / FileServices\n", s[10]);
        }

        [Fact]
        public async Task Protect_NeedsALevel_AsksFileProtectForPaths_AndToastsTheServersAnswer()
        {
            // Step 10 taps OK with no level chosen. Step 12 picks Gold, which the machine already
            // has, so the server refuses with a toast. Steps 13 to 17 go through File Protect with
            // two paths.
            var s = await SignedIn("tap Computers", "tap acme-fs01", "tap Protect", "tap OK", "tap Gold", "tap OK",
                "tap Protect", "tap File Protect", "tap OK", "type FileProtectID C:\\Data\\nD:\\Docs", "tap OK", "tap Refresh", "tap File Protect");
            // Four protection levels are offered, in this order.
            Assert.Equal(new[] { "Gold", "Silver", "Hyper-V Daily", "File Protect" }, Names(s[9]));
            Assert.Contains("Please select an option.", s[10]);
            Assert.Contains("toast: acme-fs01 is already protected by Gold.", s[12]);
            Assert.StartsWith("== ComputerFileProtectView ==", s[15]);
            Assert.Contains("toast: Protect request has been submitted", s[17]);
            Assert.Contains("* {f058} | File Protect | Daily backup of chosen folders | {f054}", s[18]);
            // The entered paths come back one per line on the policy row, at s[19].
            Assert.Contains("| C:\\Data\n  D:\\Docs\n", s[19]);
        }

        [Fact]
        public async Task BackupNow_OffersTheBackupNowLevels_AndTheServerTakesANewBackup()
        {
            // Backup Now offers its own levels at s[9], apart from the four protection levels.
            var s = await SignedIn("tap Computers", "tap acme-fs01", "tap Backup Now", "tap One VMware image now", "tap OK", "tap Refresh", "tap Backups");
            Assert.Equal(new[] { "Backup Now", "Backup Files Now" }, Names(s[9]));
            Assert.Contains("toast: Backup Now request has been submitted", s[11]);
            Assert.Contains("\n120 GB\nToday ", s[12]);
            // acme-fs01 had two images on its Backups tab; the new backup makes three.
            Assert.Equal(3, Rows(s[13]).Length);
            Assert.Contains(Rows(s[13]), r => r.Contains("| Immediate VMware image |"));
        }

        [Fact]
        public async Task ProtectedLevel_ShowsPoliciesAndWarnings_AndRemovesMachineLevelProtectionOnly()
        {
            // Remove Protection at step 10 needs the confirm at step 11, and Refresh then shows
            // the machine without protection. gx-dc01 holds Silver through its customer, and that
            // page, s[15], has no Remove Protection button.
            var s = await SignedIn("tap Computers", "tap acme-web01", "tap Gold", "tap Remove Protection", "ok", "tap Refresh",
                "back", "tap gx-dc01", "tap Silver (Customer)");
            Assert.StartsWith("== ComputerProtectedLevelView: Protection  [Remove Protection] ==", s[9]);
            Assert.Contains("Gold\nDaily VMware image, kept 30 days\nSome backups have exceeded thresholds\nPOLICIES\n", s[9]);
            Assert.Contains("| Daily VMware image | VMware | Backups have exceeded 1 day, 2 hours threshold", s[9]);
            Assert.Contains("confirm: Remove Protection? Gold", s[10]);
            Assert.StartsWith("== ComputerDetailsView", s[11]);
            Assert.Contains("toast: Unprotect request has been submitted", s[11]);
            Assert.Contains("There is currently no protection for this computer", s[12]);
            Assert.StartsWith("== ComputerProtectedLevelView: Protection ==\n", s[15]);
        }

        [Fact]
        public async Task RestoreVM_FromAChosenImage_WithVMwareOptions_OrStraightToHyperV()
        {
            // gx-test03 takes a restore with options at s[11]. acme-sql01 goes from the image
            // choice straight to the confirm at s[18], with no options.
            var s = await SignedIn("tap Computers", "tap gx-test03", "tap Restore VM", "tap OK", "tap Power on after restore", "tap OK", "ok",
                "back", "tap acme-sql01", "tap Restore VM", "tap OK", "tap OK", "ok");
            Assert.StartsWith("== ComputerRestoreVMBackupSelectionView ==", s[9]);
            Assert.Contains("Power on after restore\n<on>\nRemove network interfaces\n<off>", s[11]);
            Assert.Contains("confirm: Restore VM?", s[12]);
            Assert.Contains("toast: Restore VM request has been submitted", s[13]);
            Assert.DoesNotContain("Power on after restore", s[17]);
            Assert.Contains("confirm: Restore VM?", s[18]);
            Assert.Contains("toast: Restore VM request has been submitted", s[19]);
        }

        [Fact]
        public async Task AFailureShowsTheErrorPage_TryAgainRetries_UnreachableShowsNoConnection_LogoutSignsOut()
        {
            // Broken makes the dashboard fail with a 500, so the error page shows right after
            // sign-in. StopServer adds no screen, and Try Again then finds nothing listening.
            await Serve(Broken);
            var s = await SignedIn(StopServer, "tap Try Again", "tap Logout");
            Assert.StartsWith("== ErrorView ==", s[6]);
            Assert.Contains("An error occurred.\n(Try Again)\n(Logout)", s[6]);
            Assert.StartsWith("== ErrorView ==", s[7]);
            Assert.Contains("No connectivity\n(Try Again)\n(Logout)", s[7]);
            Assert.StartsWith("== LoginView ==", s[8]);
        }

        [Fact]
        public async Task About_ShowsVersionServerAndSwitches_OpensPolicyLicencesAndSettings_ShowsEula_AndResetStartsOver()
        {
            // From step 7: the menu, About at s[8], the two links, the crash switch turned off at
            // s[11], the licence list at s[12] and its first entry, the EULA tab, back to About,
            // and Reset, which starts over at the EULA, s[16].
            var s = await SignedIn("menu", "tap About", "tap Privacy policy", "tap Settings and Permissions", "tap Send Crash Reports",
                "tap LICENSING", "tap Xamarin.Forms", "tap EULA", "tap ABOUT", "tap Reset");
            Assert.StartsWith("== AboutView: About ==", s[8]);
            Assert.Contains($"Version 1.0.0\n{server.BaseUrl}\nPrivacy policy\nSend Crash Reports\n<on>\nSend Usage Reports\n<on>\n", s[8]);
            Assert.Contains("\nopened: " + AppSettings.PrivacyPolicyUrl, s[9]);
            Assert.Contains("\nopened: the app's system settings", s[10]);
            Assert.Contains("Send Crash Reports\n<off>\nSend Usage Reports\n<on>\n", s[11]);
            Assert.Contains("* Xamarin.Forms | MIT License", s[12]);
            Assert.Equal(14, Rows(s[12]).Length);
            Assert.Contains("\nopened: https://github.com/xamarin/Xamarin.Forms", s[13]);
            Assert.Contains("web: " + AppSettings.EulaPdfUrl, s[14]);
            Assert.StartsWith("== EulaView ==", s[16]);
        }

        [Fact]
        public async Task AppCenterStartsWithTheApp_WithAnalyticsAndCrashes_AndTheErrorPageTracksTheError()
        {
            // Signing in once saves the token under Device, so the in-process start goes straight
            // to the dashboard, which fails.
            await Serve(Broken);
            await SignedIn();
            // The next start runs in this process, through the phone's own class, in a load context of its own:
            // the app's statics (Xamarin.Forms, App Center) stay out of the other tests.
            var context = new OwnContext();
            // dynamic is needed because the Phone type lives in the new context and cannot be cast
            // to a type the test was compiled against.
            dynamic phone = Activator.CreateInstance(context.LoadFromAssemblyName(new AssemblyName("Phone")).GetType("StandInPhone.Phone"));
            phone.Start(false, Device);
            // Waits for the error text, up to 30 seconds, so the tracked error exists before the
            // reads below.
            phone.WaitFor("An error occurred.", TimeSpan.FromSeconds(30));
            // Loading by name through the same context returns the copy the app already uses, so
            // its statics hold what the app set.
            var appCenter = context.LoadFromAssemblyName(new AssemblyName("Microsoft.AppCenter"));
            // Reads a static property, by type and property name, from that copy.
            object Read(string type, string property) => appCenter.GetType(type).GetProperty(property).GetValue(null);

            Assert.Contains("android={android-app-secret}", (string)Read("Microsoft.AppCenter.AppCenter", "StartedSecret"));
            Assert.Equal(new[] { "Analytics", "Crashes" }, ((IEnumerable<Type>)Read("Microsoft.AppCenter.AppCenter", "StartedServices")).Select(t => t.Name));
            // Exactly one error is tracked: the failed dashboard request, with its status and URL.
            var error = Assert.Single((IEnumerable<(Exception, IDictionary<string, string> Properties)>)Read("Microsoft.AppCenter.Crashes.Crashes", "TrackedErrors"));
            Assert.Equal("InternalServerError", error.Properties["HttpStatusCode"]);
            Assert.EndsWith("/api/dashboard", error.Properties["Url"]);
        }

        [Fact]
        public async Task AndroidHead_DrawsBorderlessEntriesAndEditor_AndItsFloatingButtonRunsTheCommand()
        {
            // s[5] comes after the password is typed: nine asterisks for the nine characters of
            // Msp-Pass1. Tapping the floating button at step 9 opens the protect page.
            var s = await SignedIn("tap Computers", "tap acme-laptop07", "tap plus.png", "tap File Protect", "tap OK");
            Assert.Contains($"\n[Server address: {server.BaseUrl}]\n[Username: msp]\n[Password: *********]\n", s[5]);
            Assert.Contains("\n(fab plus.png)", s[8]);
            Assert.StartsWith("== ComputerProtectView ==", s[9]);
            Assert.Contains("\n[FileProtectID: ]\n", s[11]);
        }

        [Fact]
        public async Task TurningTheDevice_KeepsEveryPartOfTheEulaLoginDashboardAndListOnce()
        {
            // Rotations sit between actions, so s[1], s[4], s[5], s[10], s[11] and s[13] are taken
            // right after turning.
            var s = await Phone("rotate landscape", "tap Accept", "tap Enter Login Details", "rotate portrait", "rotate landscape",
                $"type \"Server address\" {server.BaseUrl}", "type Username msp", "type Password Msp-Pass1", "tap Sign In",
                "rotate portrait", "rotate landscape", "tap Computers", "rotate portrait", "tap {f0b0}");
            // The App Center line shows only on the first screen, so it is removed before
            // comparing.
            Assert.Equal(s[0].Replace("app center started: Analytics, Crashes\n", ""), s[1]);
            Assert.Equal(s[3], s[4]);
            Assert.Equal(s[3], s[5]);
            // Turning must not duplicate controls: there is exactly one password field here and
            // one Attention tile below.
            Assert.Single(s[5].Split('\n'), l => l.StartsWith("[Password:"));
            Assert.StartsWith("== DashboardView", s[9]);
            Assert.Equal(s[9], s[10]);
            Assert.Equal(s[9], s[11]);
            Assert.Single(s[11].Split('\n'), l => l == "Attention");
            // After turning, the list still holds all 62 rows.
            Assert.Equal(62, Rows(s[13]).Length);
            Assert.Contains("Sort by", s[14]);
        }

        /// <summary>Dashboard figures fail on the server (500): one machine has no usage list.</summary>
        private static string Broken(string json) => json.Replace("\"location\": \"Head office\" }", "\"location\": \"Head office\", \"utilisationMonths\": null }");

        /// <summary>
        /// Writes the edited data to the test folder and restarts the server on it. The new server
        /// has a new BaseUrl, so this must run before any step list that uses the address is built.
        /// </summary>
        private async Task Serve(Func<string, string> edit)
        {
            var file = Path.Combine(work, "data.json");
            File.WriteAllText(file, edit(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))));
            await server.DisposeAsync();
            server = await TestServer.StartAsync(file);
        }

        /// <summary>Another client of the service protects a machine with Gold behind the app's back.</summary>
        private Func<Task> ProtectOnServer(int machineId) => async () =>
        {
            // Reads server when the step runs, not when the list is built. It then signs in as msp
            // and protects with level 1; EnsureSuccessStatusCode throws if the server refuses.
            using var http = new HttpClient { BaseAddress = new Uri(server.BaseUrl) };
            var signIn = await http.PostAsJsonAsync("/api/auth/signin", new { Username = "msp", Password = "Msp-Pass1" });
            var token = (await signIn.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("token").GetString();
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            (await http.PostAsJsonAsync($"/api/machines/{machineId}/protect", new { ProtectionLevelId = 1 })).EnsureSuccessStatusCode();
        };

        /// <summary>
        /// Clears server so DisposeAsync does not dispose it again.
        /// </summary>
        private Func<Task> StopServer => async () =>
        {
            await server.DisposeAsync();
            server = null;
        };

        /// <summary>
        /// Six steps, so the screen after signing in is s[6]. server.BaseUrl is read at each call.
        /// </summary>
        private object[] SignIn() => new object[]
        {
            "tap Accept", "tap Enter Login Details", $"type \"Server address\" {server.BaseUrl}", "type Username msp", "type Password Msp-Pass1", "tap Sign In"
        };

        /// <summary>
        /// false gives the phone layout, and every run shares Device.
        /// </summary>
        private Task<string[]> Phone(params object[] steps) => PhoneRun.Run(Device, false, steps);

        private Task<string[]> SignedIn(params object[] steps) => Phone(SignIn().Concat(steps).ToArray());

        /// <summary>
        /// Row lines start with "* ", and their fields are separated by " | ".
        /// </summary>
        private static string[] Rows(string screen) => screen.Split('\n').Where(l => l.StartsWith("* ")).ToArray();

        /// <summary>
        /// Takes the second field: "* {f071} | gx-test03-14 | …" gives gx-test03-14. A row without
        /// " | " throws.
        /// </summary>
        private static string[] Names(string screen) => Rows(screen).Select(r => r.Split(" | ")[1]).ToArray();

        /// <summary>Loads the phone and the app from the test's folder into a context of their own.</summary>
        private sealed class OwnContext : AssemblyLoadContext
        {
            /// <summary>
            /// Resolves only assemblies with a dll in the test folder. Returning null hands the
            /// rest to the default context, so framework assemblies are shared.
            /// </summary>
            protected override Assembly Load(AssemblyName name)
            {
                var file = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return File.Exists(file) ? LoadFromAssemblyPath(file) : null;
            }
        }
    }
}
