// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, the platform services, the activity host and the renderer bases.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Widget;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            var metrics = activity.Resources.DisplayMetrics;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(Math.Min(metrics.WidthPixels, metrics.HeightPixels) / metrics.Density >= 600 ? TargetIdiom.Tablet : TargetIdiom.Phone);
            Device.SetFlags(Array.Empty<string>());
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();
            // Registers the [ExportRenderer] handlers and, through DependencyService, the [Dependency] classes of every loaded assembly.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    sealed class AndroidPlatformServices : IPlatformServices
    {
        static Looper Main => Looper.MainLooper;
        public bool IsInvokeRequired => !Main.IsCurrentThread;
        /// <summary>
        /// The theme is always Light here, whatever the device setting. Xamarin.Forms on Android
        /// reads it from the configuration's UI mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => Main.Post(action);
        public Ticker CreateTicker() => new InstantTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public string GetMD5Hash(string input) => GetHash(input);
        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The element type and useOldSizes are ignored, and each size is a fixed number. In
        /// Xamarin.Forms on Android, the result can depend on both.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            size switch { NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Large => 22, NamedSize.Title => 24, _ => 17 };

        /// <summary>
        /// Every view measures 100 by 20 here, whatever its content or constraints. The platform
        /// instead asks the view's native control to measure itself.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        /// <summary>
        /// This stub always throws, where the platform returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        /// <summary>
        /// Nothing is opened here, where Xamarin.Forms on Android starts an activity to view the
        /// URI.
        /// </summary>
        public void OpenUriAction(Uri uri) { }
        public void QuitApplication() { }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Main.Post(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }
    }

    /// <summary>Animations finish at once: with the system ticker off Xamarin.Forms completes them synchronously.</summary>
    sealed class InstantTicker : Ticker
    {
        public override bool SystemEnabled => false;
        protected override void EnableTimer() { }
        protected override void DisableTimer() { }
    }

    sealed class AndroidDeviceInfo : DeviceInfo
    {
        static global::Android.Util.DisplayMetrics Metrics => Resources.System.DisplayMetrics;
        public override Size PixelScreenSize => new Size(Metrics.WidthPixels, Metrics.HeightPixels);
        public override Size ScaledScreenSize => new Size(Metrics.WidthPixels / Metrics.Density, Metrics.HeightPixels / Metrics.Density);
        public override double ScalingFactor => Metrics.Density;
    }

    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    sealed class Deserializer : IDeserializer
    {
        static IDictionary<string, object> properties = new Dictionary<string, object>();
        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult(properties);

        /// <summary>
        /// Properties live only in this static field for the life of the process. The platform's
        /// Deserializer writes them to a file in the app's isolated storage, so here they do not
        /// survive a restart.
        /// </summary>
        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Deserializer.properties = new Dictionary<string, object>(properties);
            return Task.CompletedTask;
        }
    }

    /// <summary>Hosts the Forms application: shows its pages and sends them Appearing and Disappearing as they come and go.</summary>
    public class FormsAppCompatActivity : Activity
    {
        readonly HashSet<Page> shown = new HashSet<Page>();
        readonly HashSet<object> watched = new HashSet<object>();
        Application application;
        bool updatePosted;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Watch(application);
            application.ModalPushed += (s, e) => PostUpdate();
            application.ModalPopped += (s, e) => PostUpdate();
            PostUpdate();
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            application?.SendStart();
        }

        /// <summary>The top modal page, else the main page, may handle it; an unhandled back closes the modal page, else the app.</summary>
        public override void OnBackPressed()
        {
            var modals = application?.MainPage?.Navigation.ModalStack;
            if (modals?.Count > 0)
            {
                if (!modals[modals.Count - 1].SendBackButtonPressed()) application.MainPage.Navigation.PopModalAsync();
            }
            else if (application?.MainPage?.SendBackButtonPressed() != true)
            {
                base.OnBackPressed();
            }
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            Device.Info.CurrentOrientation = newConfig.Orientation == Orientation.Landscape ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
            LayoutPages(ShownPages());
        }

        /// <summary>The pages on screen, outermost first: the main page, its shown children, then modal pages.</summary>
        public List<Page> ShownPages()
        {
            var pages = new List<Page>();
            Collect(application?.MainPage, pages);
            foreach (var modal in application?.MainPage?.Navigation.ModalStack ?? Array.Empty<Page>()) Collect(modal, pages);
            return pages;
        }

        void Collect(Page page, List<Page> pages)
        {
            if (page == null) return;
            pages.Add(page);
            Watch(page);
            if (page is FlyoutPage flyout)
            {
                Collect(flyout.Flyout, pages);
                Collect(flyout.Detail, pages);
            }
            else if (page is IPageContainer<Page> container)
            {
                Collect(container.CurrentPage, pages);
            }
        }

        void Watch(BindableObject bindable)
        {
            if (watched.Add(bindable)) bindable.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName is "MainPage" or "CurrentPage" or "Detail" or "Flyout") PostUpdate();
            };
        }

        void PostUpdate()
        {
            if (updatePosted) return;
            updatePosted = true;
            Looper.MainLooper.Post(Update);
        }

        void Update()
        {
            updatePosted = false;
            var pages = ShownPages();
            foreach (var gone in shown.Where(p => !pages.Contains(p)).ToList())
            {
                shown.Remove(gone);
                ((IPageController)gone).SendDisappearing();
            }
            LayoutPages(pages);
            foreach (var page in pages)
            {
                if (shown.Add(page)) ((IPageController)page).SendAppearing();
            }
        }

        /// <summary>Gives each shown page the whole screen (the stand-in draws no bars).</summary>
        static void LayoutPages(List<Page> pages)
        {
            var size = Device.Info.ScaledScreenSize;
            pages.ForEach(p => p.Layout(new Rectangle(0, 0, size.Width, size.Height)));
        }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) => (OldElement, NewElement) = (oldElement, newElement);
        public TElement NewElement { get; }
        public TElement OldElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }
        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        public AView View => this;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null) oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = (TElement)element;
            if (Element != null) Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }
        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null) RemoveView(Control);
            Control = control;
            AddView(control);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b) => Control?.Layout(0, 0, r - l, b - t);
    }

    /// <summary>Entry and Editor renderers: an EditText kept in step with the element, and typed text sent back to it.</summary>
    public abstract class InputViewRenderer<TElement> : ViewRenderer<TElement, EditText> where TElement : InputView
    {
        protected InputViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            if (Control == null)
            {
                var editText = new EditText(Context);
                editText.TextChanged += (s, a) => ((IElementController)Element).SetValueFromRenderer(InputView.TextProperty, editText.Text);
                SetNativeControl(editText);
            }
            UpdateControl();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            UpdateControl();
        }

        void UpdateControl()
        {
            Control.Text = Element.Text;
            Control.Hint = Element.Placeholder;
            Control.InputType = InputTypes.ClassText
                | (Element is Entry { IsPassword: true } ? InputTypes.TextVariationPassword : 0)
                | (Element is Editor ? InputTypes.TextFlagMultiLine : 0);
        }
    }

    public class EntryRenderer : InputViewRenderer<Entry>
    {
        public EntryRenderer(Context context) : base(context) { }
    }

    public class EditorRenderer : InputViewRenderer<Editor>
    {
        public EditorRenderer(Context context) : base(context) { }
    }

    public static class ResourceManager
    {
        /// <summary>The drawable of that name (extension ignored) in the app's Resources/drawable*, or null.</summary>
        public static Drawable GetDrawable(this Context context, string imageName)
        {
            // Drawables are found by scanning a Resources folder beside the assembly of the
            // context's type, matched on the lower-cased name without extension. The platform
            // instead looks the name up as a resource id in the app's generated Resource class.
            var resources = Path.Combine(Path.GetDirectoryName(context.GetType().Assembly.Location), "Resources");
            var name = Path.GetFileNameWithoutExtension(imageName).ToLowerInvariant();
            var file = !Directory.Exists(resources) ? null : Directory.EnumerateDirectories(resources, "drawable*")
                .SelectMany(Directory.EnumerateFiles)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
            return file == null ? null : new BitmapDrawable(context.Resources, file);
        }
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) =>
            new AColor((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G), (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public abstract class ViewRenderer<TView, TControl> : Xamarin.Forms.Platform.Android.ViewRenderer<TView, TControl> where TView : View where TControl : AView
    {
        protected ViewRenderer(Context context) : base(context) { }
    }
}
