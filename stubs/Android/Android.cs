// Stand-in for the Android SDK classes (Android.*, AndroidX, Material) that the app head and the stand-in phone use.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Util;

namespace Android.Content
{
    public class Context
    {
        public Resources Resources => Resources.System;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800 }
}

namespace Android.Content.Res
{
    public enum Orientation { Undefined, Portrait, Landscape }

    public class Configuration
    {
        public Orientation Orientation { get; set; }
    }

    public class Resources
    {
        /// <summary>The device's resources; the stand-in phone sets the screen size.</summary>
        public static Resources System { get; } = new Resources();
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
    }

    public class ColorStateList
    {
        /// <summary>
        /// Only a single default color is kept, and no per-state colors exist.
        /// </summary>
        ColorStateList(Color color) => DefaultColor = color;
        public Color DefaultColor { get; }
        public static ColorStateList ValueOf(Color color) => new ColorStateList(color);
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 3;
    }
}

namespace Android.OS
{
    public class Bundle { }

    /// <summary>The app's one main (UI) thread: runs posted work in order, with itself as SynchronizationContext.</summary>
    public sealed class Looper : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int pending;
        long idleSince = Environment.TickCount64;

        Looper()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public static Looper MainLooper { get; } = new Looper();
        public Thread Thread { get; }
        public bool IsCurrentThread => System.Threading.Thread.CurrentThread == Thread;

        /// <summary>How long the queue has been empty; zero while work is queued or running.</summary>
        public TimeSpan IdleTime => Volatile.Read(ref pending) > 0 ? TimeSpan.Zero : TimeSpan.FromMilliseconds(Environment.TickCount64 - Interlocked.Read(ref idleSince));

        /// <summary>Raised on the main thread for an exception that work posted to it did not catch.</summary>
        public event Action<Exception> UncaughtException;

        public void Post(Action action)
        {
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // An exception that posted work does not catch is reported here, and the loop
                    // goes on with the next item. On a real Android main thread, an uncaught
                    // exception ends the process.
                    if (UncaughtException != null) UncaughtException(e);
                    else Console.Error.WriteLine(e);
                }
                Interlocked.Exchange(ref idleSince, Environment.TickCount64);
                Interlocked.Decrement(ref pending);
            }
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }
        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        /// <summary>
        /// Only the flag is set here. Android's Finish also goes on to pause, stop and destroy the
        /// activity, and none of those steps happen in this stub.
        /// </summary>
        public void Finish() => IsFinishing = true;
    }

    /// <summary>What the system calls to run an activity's life cycle.</summary>
    public class Instrumentation
    {
        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.OnCreate(icicle);
        public void CallActivityOnStart(Activity activity) => activity.OnStart();
    }
}

namespace Android.Graphics
{
    public readonly struct Color
    {
        public Color(byte r, byte g, byte b, byte a) => (R, G, B, A) = (r, g, b, a);
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }
        public static Color Transparent => new Color(0, 0, 0, 0);
        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable { }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) => Color = color;
        public Color Color { get; }
    }

    public class BitmapDrawable : Drawable
    {
        /// <summary>
        /// The resources argument is ignored and the file is never read, unlike Android's
        /// BitmapDrawable, which decodes the image's pixels.
        /// </summary>
        public BitmapDrawable(Resources resources, string filePath) => FilePath = filePath;

        /// <summary>The image file it was loaded from (the stand-in keeps no pixels).</summary>
        public string FilePath { get; }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { ClassText = 0x1, TextVariationPassword = 0x80, TextFlagMultiLine = 0x20000 }
}

namespace Android.Views
{
    public class View
    {
        public View(Context context) => Context = context;
        public Context Context { get; }
        public ViewGroup Parent { get; internal set; }
        public Drawable Background { get; set; }
        public ColorStateList BackgroundTintList { get; set; }
        public event EventHandler Click;
        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void BringToFront() => Parent?.BringChildToFront(this);
        /// <summary>
        /// Android's View.layout stores the new bounds and tells OnLayout whether they changed.
        /// This stub keeps no bounds and always passes changed as true.
        /// </summary>
        public void Layout(int l, int t, int r, int b) => OnLayout(true, l, t, r, b);
        protected virtual void OnLayout(bool changed, int l, int t, int r, int b) { }

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public IReadOnlyList<View> Children => children;

        public void AddView(View child)
        {
            // Android throws when the child already has a parent. This stub has no such check, so
            // a view already in another group is only re-pointed to this one and stays in the old
            // group's list too.
            children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View child)
        {
            children.Remove(child);
            child.Parent = null;
        }

        public void BringChildToFront(View child)
        {
            if (children.Remove(child)) children.Add(child);
        }
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        string text = "";

        public TextView(Context context) : base(context) { }

        public string Hint { get; set; }
        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        public event EventHandler TextChanged;

        public string Text
        {
            get => text;
            set
            {
                if (text == (value ?? "")) return;
                text = value ?? "";
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class ImageView : Android.Views.View
    {
        public ImageView(Context context) : base(context) { }
        public Drawable Drawable { get; private set; }
        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Maps library resource ids onto the app's; the stand-in has one id space, so nothing moves.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace AndroidX.Core.View
{
    public static class ViewCompat
    {
        public static void SetBackgroundTintList(Android.Views.View view, ColorStateList tint) => view.BackgroundTintList = tint;
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : global::Android.Widget.ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public int Size { get; set; }
        public bool UseCompatPadding { get; set; }
    }
}
