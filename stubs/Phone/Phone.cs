// Stand-in for an Android phone or tablet: launches the app's main activity, shows its screen as text and takes a user's input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Widget;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Plugin.Permissions;
using Refractored.XamForms.PullToRefresh;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms;
using AViewGroup = Android.Views.ViewGroup;
using Switch = Xamarin.Forms.Switch;
using Fab = Google.Android.Material.FloatingActionButton.FloatingActionButton;

namespace StandInPhone
{
    public sealed class Phone
    {
        /// <summary>The installed app: the assembly whose [Activity(MainLauncher = true)] class is started.</summary>
        public const string AppAssembly = "CalbeLia.Droid";

        static int requests;
        static long lastRequestEvent;
        readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        readonly HashSet<Cell> drawnCells = new HashSet<Cell>();
        // A recycling list hands out new cells on each draw; only a new item is a new row.
        readonly HashSet<object> drawnItems = new HashSet<object>();
        readonly List<string> crashes = new List<string>();
        int toastsSeen;
        // What the stand-ins recorded up to the last screen: opened URIs, settings screens, App Center services, tracked errors.
        Recorded recordedSeen;

        static Phone() => WatchHttp();

        /// <summary>How long the main thread must stay idle, with no request under way, before the app counts as settled.</summary>
        public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(600);
        public FormsAppCompatActivity Activity { get; private set; }
        static UserDialogsImpl Dialogs => (UserDialogsImpl)UserDialogs.Instance;
        static Looper Main => Looper.MainLooper;

        /// <summary>Switches the device on with the app's data in <paramref name="dataDir"/> and launches the app, as tapping its icon does.</summary>
        public void Start(bool tablet = false, string dataDir = null)
        {
            dataDir ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".calbelia-phone");
            Directory.CreateDirectory(dataDir);
            FileSystem.AppDataDirectory = Path.GetFullPath(dataDir);
            var metrics = Resources.System.DisplayMetrics;
            (metrics.WidthPixels, metrics.HeightPixels, metrics.Density) = tablet ? (1600, 2560, 2f) : (1080, 1920, 3f);
            DeviceDisplay.MainDisplayInfo = new DisplayInfo(metrics.WidthPixels, metrics.HeightPixels, metrics.Density, DisplayOrientation.Portrait);
            if (CrossDeviceOrientation.Current.CurrentOrientation != DeviceOrientations.Portrait) CrossDeviceOrientation.Current.Rotate(DeviceOrientations.Portrait);
            Main.UncaughtException += e =>
            {
                crashes.Add($"!! crash: {e.GetType().Name}: {e.Message}");
                Console.Error.WriteLine(e);
            };
            toastsSeen = Dialogs.Toasts.Count;
            var launcher = Assembly.Load(AppAssembly).GetTypes()
                .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            OnMain(() =>
            {
                Activity = (FormsAppCompatActivity)Activator.CreateInstance(launcher);
                var instrumentation = new Instrumentation();
                instrumentation.CallActivityOnCreate(Activity, null);
                instrumentation.CallActivityOnStart(Activity);
            });
        }

        /// <summary>The screen once the app has settled, with every list row drawn.</summary>
        public string Screen()
        {
            Snapshot snapshot;
            var passes = 0;
            do
            {
                Settle();
                snapshot = OnMain(Draw);
            }
            while (snapshot.NewRows && ++passes < 20);
            recordedSeen = snapshot.Recorded;
            return string.Join(Environment.NewLine, snapshot.Lines);
        }

        /// <summary>Waits until <paramref name="text"/> is on the screen and returns the screen.</summary>
        public string WaitFor(string text, TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                var screen = Screen();
                if (screen.Contains(text, StringComparison.OrdinalIgnoreCase)) return screen;
                if (watch.Elapsed > timeout) throw new TimeoutException($"'{text}' is not on the screen:{Environment.NewLine}{screen}");
                Thread.Sleep(100);
            }
        }

        /// <summary>Taps a button, toolbar item, list row, label (its own or an ancestor's tap gesture; beside a switch it toggles it) or the floating button (by image name).</summary>
        public void Tap(string text) => Command(() =>
        {
            var snapshot = Draw();
            // A real touch hits whatever is drawn at a screen point. Here the target is the first
            // drawn element whose key equals the text, else the first whose key contains it, with
            // case ignored either way.
            var target = snapshot.Targets.FirstOrDefault(t => string.Equals(t.Key, text, StringComparison.OrdinalIgnoreCase)).Element
                ?? snapshot.Targets.FirstOrDefault(t => t.Key.Contains(text, StringComparison.OrdinalIgnoreCase)).Element
                ?? throw new InvalidOperationException($"nothing on the screen reads '{text}'");
            Activate(target, text);
        });

        /// <summary>Types into the Entry, Editor or SearchBar with that placeholder or AutomationId, replacing its text.</summary>
        public void Type(string field, string text) => Command(() =>
        {
            var input = Draw().Targets.Select(t => t.Element).OfType<InputView>()
                .FirstOrDefault(i => string.Equals(i.Placeholder, field, StringComparison.OrdinalIgnoreCase) || string.Equals(i.AutomationId, field, StringComparison.OrdinalIgnoreCase))
                ?? throw new InvalidOperationException($"no field '{field}' on the screen");
            if (NativeView(input) is EditText editText) editText.Text = text;
            else input.Text = text;
        });

        /// <summary>Opens or closes the side menu.</summary>
        public void Menu() => Command(() =>
        {
            var flyout = Activity.ShownPages().OfType<FlyoutPage>().LastOrDefault() ?? throw new InvalidOperationException("this page has no menu");
            flyout.IsPresented = !flyout.IsPresented;
        });

        /// <summary>The back button: closes the top popup, else the activity handles it (navigation pop).</summary>
        public void Back() => Command(() =>
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0) PopupNavigation.Instance.PopAsync();
            else Activity.OnBackPressed();
        });

        /// <summary>Turns the device: the screen size, the activity's configuration and the orientation sensor change.</summary>
        public void Rotate(bool landscape) => Command(() =>
        {
            var metrics = Resources.System.DisplayMetrics;
            var (shortSide, longSide) = (Math.Min(metrics.WidthPixels, metrics.HeightPixels), Math.Max(metrics.WidthPixels, metrics.HeightPixels));
            (metrics.WidthPixels, metrics.HeightPixels) = landscape ? (longSide, shortSide) : (shortSide, longSide);
            DeviceDisplay.MainDisplayInfo = new DisplayInfo(metrics.WidthPixels, metrics.HeightPixels, metrics.Density, landscape ? DisplayOrientation.Landscape : DisplayOrientation.Portrait);
            Activity.OnConfigurationChanged(new Configuration { Orientation = landscape ? Orientation.Landscape : Orientation.Portrait });
            CrossDeviceOrientation.Current.Rotate(landscape ? DeviceOrientations.Landscape : DeviceOrientations.Portrait);
        });

        /// <summary>Answers the pending camera permission question.</summary>
        public void Camera(bool allow) => Command(() =>
        {
            if (CrossPermissions.Current.PendingRequest == null) throw new InvalidOperationException("no permission is being asked");
            CrossPermissions.Current.Answer(allow);
        });

        /// <summary>Holds the image in front of the open scanner's camera.</summary>
        public void Scan(string pngPath)
        {
            var scanner = OnMain(() => TopPage() as ZXingScannerPage) ?? throw new InvalidOperationException("no scanner is open");
            toastsSeen = Dialogs.Toasts.Count;
            scanner.Scan(Path.GetFullPath(pngPath));
        }

        public void Ok() => Answer(true);
        public void Cancel() => Answer(false);

        /// <summary>Pulls down the pull-to-refresh list on the screen.</summary>
        public void Pull() => Command(() =>
        {
            var layout = Draw().Targets.Select(t => t.Element).SelectMany(Ancestors).OfType<PullToRefreshLayout>().FirstOrDefault()
                ?? throw new InvalidOperationException("nothing on the screen can be pulled to refresh");
            layout.Pull();
        });

        /// <summary>Waits until the main thread has been idle for <see cref="Quiet"/> with no HTTP request under way.</summary>
        public void Settle()
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(30)
                && (Volatile.Read(ref requests) > 0 || Main.IdleTime < Quiet || Environment.TickCount64 - Interlocked.Read(ref lastRequestEvent) < 100))
            {
                Thread.Sleep(20);
            }
        }

        void Answer(bool ok) => Command(() =>
        {
            if (Dialogs.OpenConfirm == null) throw new InvalidOperationException("no question is open");
            Dialogs.AnswerConfirm(ok);
        });

        void Command(Action action) => OnMain(() =>
        {
            toastsSeen = Dialogs.Toasts.Count;
            crashes.Clear();
            action();
        });

        static void OnMain(Action action) => OnMain(() => { action(); return 0; });

        static T OnMain<T>(Func<T> func)
        {
            var result = new TaskCompletionSource<T>();
            Main.Post(() =>
            {
                try { result.SetResult(func()); }
                catch (Exception e) { result.SetException(e); }
            });
            return result.Task.GetAwaiter().GetResult();
        }

        Page TopPage() => (Page)PopupNavigation.Instance.PopupStack.LastOrDefault()
            ?? Activity.ShownPages().LastOrDefault(p => p is not FlyoutPage && p is not IPageContainer<Page>);

        void Activate(Element element, string text)
        {
            // The native view's click listeners get the tap first. The element's own handlers run
            // only when that view has no listener.
            if (NativeView(element) is Android.Views.View native && native.PerformClick()) return;
            switch (element)
            {
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    return;
                case Button button:
                    if (button.IsEnabled) ((IButtonController)button).SendClicked();
                    return;
            }
            foreach (var ancestor in Ancestors(element))
            {
                if (ancestor is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap)
                {
                    if (view.IsEnabled) tap.SendTapped(view);
                    return;
                }
                if (ancestor is Cell cell && cell.Parent is ListView list)
                {
                    list.NotifyRowTapped(((ITemplatedItemsView<Cell>)list).TemplatedItems.IndexOf(cell), cell);
                    return;
                }
            }
            if (element.Parent is Layout<View> layout && layout.Children.OfType<Switch>().FirstOrDefault() is { } toggle) toggle.IsToggled = !toggle.IsToggled;
            else throw new InvalidOperationException($"nothing happens on tapping '{text}'");
        }

        /// <summary>Icon-font glyphs (Unicode private use area) shown by their code, e.g. {f192}.</summary>
        static string Glyphs(string text) => text == null ? null : Regex.Replace(text, "[\uE000-\uF8FF]", m => $"{{{(int)m.Value[0]:x}}}");

        static IEnumerable<Element> Ancestors(Element element)
        {
            for (var e = element; e != null && e is not Page; e = e.Parent) yield return e;
        }

        /// <summary>The native view that the element's renderer made, once the element has been drawn; null for none.</summary>
        Android.Views.View NativeView(Element element) =>
            element is VisualElement v && renderers.TryGetValue(v, out var r) && r?.View is AViewGroup g ? g.Children.FirstOrDefault() : null;

        /// <summary>The renderer that CalbeLia.Droid registered for the element, made and attached on first sight as the platform does; null for none.</summary>
        IVisualElementRenderer Renderer(VisualElement element)
        {
            if (!renderers.TryGetValue(element, out var renderer))
            {
                renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, Activity);
                renderer?.SetElement(element);
                renderers.Add(element, renderer);
            }
            var d = Resources.System.DisplayMetrics.Density;
            var b = element.Bounds;
            renderer?.View.Layout((int)(b.X * d), (int)(b.Y * d), (int)(b.Right * d), (int)(b.Bottom * d));
            return renderer;
        }

        Snapshot Draw()
        {
            var s = new Snapshot();
            if (Activity.IsFinishing)
            {
                s.Lines.Add("(the app has closed)");
                return s;
            }
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            var pages = Activity.ShownPages();
            if (popup == null && pages.OfType<FlyoutPage>().LastOrDefault(f => f.IsPresented) is { } menu)
            {
                s.Lines.Add("-- menu --");
                DrawElement(menu.Flyout, s, null);
                s.Lines.Add("-- end of menu --");
            }
            var top = TopPage();
            if (top != null)
            {
                var header = $"== {top.GetType().Name}";
                if (popup == null && top.Parent is NavigationPage && NavigationPage.GetHasNavigationBar(top))
                {
                    header += $": {top.Title}";
                    foreach (var item in pages.Where(p => p == top || p is NavigationPage || p is FlyoutPage).SelectMany(p => p.ToolbarItems))
                    {
                        header += $"  [{item.Text}]";
                        s.Targets.Add((item.Text ?? "", item));
                    }
                }
                s.Lines.Add(header + " ==");
                DrawElement(top, s, null);
            }
            if (top is ZXingScannerPage { IsScanning: true }) s.Lines.Add("(camera: scanning)");
            s.Lines.AddRange(Dialogs.Toasts.Skip(toastsSeen).Select(t => $"toast: {t}"));
            DrawRecorded(s);
            if (Dialogs.OpenConfirm is { } confirm) s.Lines.Add($"confirm: {confirm.Title} {confirm.Message?.ReplaceLineEndings(" ")} [ok: {confirm.OkText}] [cancel: {confirm.CancelText}]");
            if (CrossPermissions.Current.PendingRequest is { } permission) s.Lines.Add($"permission: allow {permission}? (camera allow|deny)");
            s.Lines.AddRange(crashes);
            return s;
        }

        /// <summary>What the app opened, started and reported through the stand-ins since the last screen.</summary>
        void DrawRecorded(Snapshot s)
        {
            s.Recorded = new Recorded(Launcher.OpenedUris.Count, AppInfo.SettingsUIShown, AppCenter.StartedServices.Count, Crashes.TrackedErrors.Count);
            for (var i = recordedSeen.Uris; i < s.Recorded.Uris; i++) s.Lines.Add($"opened: {Launcher.OpenedUris[i]}");
            for (var i = recordedSeen.Settings; i < s.Recorded.Settings; i++) s.Lines.Add("opened: the app's system settings");
            if (s.Recorded.Services > recordedSeen.Services)
            {
                s.Lines.Add($"app center started: {string.Join(", ", AppCenter.StartedServices.Skip(recordedSeen.Services).Select(t => t.Name))}");
            }
            for (var i = recordedSeen.Errors; i < s.Recorded.Errors; i++)
            {
                var error = Crashes.TrackedErrors[i].Exception;
                s.Lines.Add($"crash report: {error.GetType().Name}: {error.Message?.ReplaceLineEndings(" ")}");
            }
        }

        void DrawElement(Element element, Snapshot s, List<string> row)
        {
            if (element is VisualElement v && (!v.IsVisible || v.Opacity <= 0)) return;
            // A label's line breaks stay, each further line indented; other text is one line.
            void Add(string text, string key = null)
            {
                (text, key) = (Glyphs(text)?.ReplaceLineEndings(element is Label ? Environment.NewLine + "  " : " "), Glyphs(key));
                if (string.IsNullOrWhiteSpace(text)) return;
                if (row != null) row.Add(text);
                else s.Lines.Add(text);
                s.Targets.Add((key ?? text, element));
            }
            var native = element is VisualElement visual ? (Renderer(visual)?.View as AViewGroup)?.Children.FirstOrDefault() : null;
            switch (native)
            {
                case EditText edit:
                    var text = (edit.InputType & Android.Text.InputTypes.TextVariationPassword) != 0 ? new string('*', edit.Text.Length) : edit.Text.Replace("\n", " / ");
                    var underline = edit.Background is Android.Graphics.Drawables.ColorDrawable { Color.A: 0 } ? "" : "____";
                    var hint = string.IsNullOrEmpty(edit.Hint) ? element.AutomationId : edit.Hint;
                    Add($"[{hint}: {text}]{underline}", hint ?? "");
                    return;
                case Fab fab:
                    var image = Path.GetFileName((fab.Drawable as Android.Graphics.Drawables.BitmapDrawable)?.FilePath ?? "");
                    Add($"(fab {image})", image);
                    return;
            }
            switch (element)
            {
                case Label label:
                    Add(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(sp => sp.Text)) : label.Text);
                    return;
                case Button button:
                    var caption = string.IsNullOrEmpty(button.Text) ? (button.ImageSource as FileImageSource)?.File : button.Text;
                    Add(button.IsEnabled ? $"({caption})" : $"({caption}, disabled)", caption);
                    return;
                case InputView input:
                    Add($"[{input.Placeholder}: {input.Text}]", input.Placeholder ?? input.AutomationId ?? "");
                    return;
                case Switch toggle:
                    Add(toggle.IsToggled ? "<on>" : "<off>", "");
                    return;
                case ActivityIndicator { IsRunning: true }:
                    Add("(busy)", "");
                    return;
                case WebView web:
                    Add($"web: {(web.Source as UrlWebViewSource)?.Url}", "");
                    return;
                case ListView list:
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (var i = 0; i < cells.Count; i++)
                    {
                        var cell = cells[i];
                        var cellRow = new List<string>();
                        if (cell is ViewCell viewCell) DrawElement(viewCell.View, s, cellRow);
                        else if (cell is TextCell textCell)
                        {
                            cellRow.AddRange(new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)));
                            s.Targets.AddRange(cellRow.Select(t => (t, (Element)cell)));
                        }
                        s.Lines.Add("* " + string.Join(" | ", cellRow));
                        if (drawnCells.Add(cell))
                        {
                            // A row counts as new only when its bound item, or the cell itself
                            // when it has no binding context, has never been drawn. Screen keeps
                            // redrawing, up to 20 passes, while rows that appear bring in more
                            // items.
                            s.NewRows |= drawnItems.Add(cell.BindingContext ?? cell);
                            cell.SendAppearing();
                            list.SendCellAppearing(cell);
                        }
                    }
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList()) DrawElement(child, s, row);
        }

        static void WatchHttp()
        {
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name != "HttpHandlerDiagnosticListener") return;
                listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                {
                    if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref requests);
                    else if (e.Key == "System.Net.Http.Response") Interlocked.Decrement(ref requests);
                    Interlocked.Exchange(ref lastRequestEvent, Environment.TickCount64);
                }));
            }));
        }

        sealed class Snapshot
        {
            public List<string> Lines { get; } = new List<string>();
            public List<(string Key, Element Element)> Targets { get; } = new List<(string, Element)>();
            public bool NewRows { get; set; }
            public Recorded Recorded { get; set; }
        }

        readonly record struct Recorded(int Uris, int Settings, int Services, int Errors);

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;
            public Observer(Action<T> next) => this.next = next;
            public void OnNext(T value) => next(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }
    }
}
