// Stands in for Mono.Android's Android.Views: views, view groups, the XML layout inflater, motion events and window pieces.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
    }

    public sealed class Display : Java.Lang.Object
    {
        internal Display()
        {
        }

        /// <summary>
        /// Sets only WidthPixels, to the fixed screen width; Android's GetMetrics also fills the
        /// height, the density and the other fields from the real display.
        /// </summary>
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = StandinWindowManager.ScreenWidth;
        }
    }

    [Flags]
    public enum FocusSearchDirection
    {
        Forward = 2
    }

    public interface IViewParent
    {
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }

        WindowMetrics MaximumWindowMetrics { get; }
    }

    /// <summary>
    /// The window manager every activity hands out: a fixed portrait phone screen.
    /// </summary>
    internal sealed class StandinWindowManager : Java.Lang.Object, IWindowManager
    {
        internal const int ScreenWidth = 1080;
        internal const int ScreenHeight = 2340;

        public Display DefaultDisplay => new Display();

        public WindowMetrics MaximumWindowMetrics => new WindowMetrics(new Rect(0, 0, ScreenWidth, ScreenHeight));
    }

    public abstract class LayoutInflater : Java.Lang.Object
    {
        readonly Context _context;

        internal LayoutInflater(Context context)
        {
            _context = context;
        }

        public static LayoutInflater From(Context context)
        {
            return new XmlLayoutInflater(context);
        }

        public virtual View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var (kind, name) = AppRuntime.Resolve(resource);
            // Android throws Resources.NotFoundException for an unknown id, but this stub throws
            // InvalidOperationException here. When no layout file is found, it throws
            // FileNotFoundException below.
            if (name == null)
                throw new InvalidOperationException("Inflate: resource id " + resource + " is not a known resource");
            string path = AppRuntime.FindResourceFile("layout", name);
            if (path == null)
                throw new FileNotFoundException("Inflate: no layout file for " + kind + "/" + name);

            XElement top = XDocument.Load(path).Root;
            if (top.Name.LocalName == "merge")
            {
                // Android throws InflateException for this case; this stub throws
                // InvalidOperationException.
                if (root == null || !attachToRoot)
                    throw new InvalidOperationException("Inflate: <merge> layout " + name + " needs a root to attach to");
                InflateChildren(top, root);
                return root;
            }

            View view = CreateView(top);
            InflateChildren(top, view as ViewGroup);
            view.FinishInflate();
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        void InflateChildren(XElement element, ViewGroup parent)
        {
            foreach (XElement child in element.Elements())
            {
                string tag = child.Name.LocalName;
                // This stub skips the tag. On Android, <requestFocus> makes the parent view
                // request focus.
                if (tag == "requestFocus")
                    continue;
                if (parent == null)
                    throw new InvalidOperationException("Inflate: <" + element.Name.LocalName + "> is not a view group but has children");
                // This stub reads only the layout attribute. On Android, an android:id or layout_*
                // attribute on <include> overrides the matching attribute of the included root.
                if (tag == "include")
                {
                    string layout = (string)child.Attribute("layout");
                    int id = AppRuntime.IdOf("Layout", ResourceName(layout));
                    Inflate(id, parent, true);
                    continue;
                }
                View view = CreateView(child);
                InflateChildren(child, view as ViewGroup);
                view.FinishInflate();
                parent.AddView(view);
            }
        }

        View CreateView(XElement element)
        {
            var attrs = new LayoutAttributes(element);
            Type type = FindViewType(element.Name.LocalName);
            ConstructorInfo ctor = type.GetConstructor(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
            View view;
            if (ctor != null)
            {
                try
                {
                    view = (View)ctor.Invoke(new object[] { _context, attrs });
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            }
            else if (type == typeof(View))
            {
                view = new View(_context);
                view.ApplyAttributes(attrs);
            }
            else
            {
                throw new InvalidOperationException("Inflate: " + type.FullName + " has no (Context, IAttributeSet) constructor");
            }
            return view;
        }

        static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();

        static Type FindViewType(string tag)
        {
            lock (TypeCache)
            {
                if (TypeCache.TryGetValue(tag, out Type cached))
                    return cached;
                Type found = null;
                Assembly own = typeof(View).Assembly;
                if (!tag.Contains('.'))
                {
                    found = own.GetType("Android.Widget." + tag) ?? own.GetType("Android.Views." + tag);
                }
                else
                {
                    Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                    found = assemblies.Select(a => a.GetType(tag)).FirstOrDefault(t => t != null);
                    if (found == null)
                    {
                        found = assemblies
                            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                            .FirstOrDefault(t => string.Equals(t.FullName, tag, StringComparison.OrdinalIgnoreCase));
                    }
                }
                if (found == null || !typeof(View).IsAssignableFrom(found))
                    throw new InvalidOperationException("Inflate: no view class for <" + tag + ">");
                TypeCache[tag] = found;
                return found;
            }
        }

        /// <summary>
        /// "@+id/name", "@id/name", "@layout/name" -> "name".
        /// </summary>
        internal static string ResourceName(string reference)
        {
            if (reference == null)
                return null;
            int slash = reference.IndexOf('/');
            return slash >= 0 ? reference.Substring(slash + 1) : reference;
        }
    }

    internal sealed class XmlLayoutInflater : LayoutInflater
    {
        internal XmlLayoutInflater(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// The XML attributes of one layout element, as handed to a view's (Context, IAttributeSet)
    /// constructor. Only the attributes in the layout conventions are read.
    /// </summary>
    internal sealed class LayoutAttributes : Java.Lang.Object, IAttributeSet
    {
        const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
        readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        internal LayoutAttributes(XElement element)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration)
                    continue;
                string name = attribute.Name.LocalName;
                if (attribute.Name.NamespaceName == AndroidNamespace || !_values.ContainsKey(name))
                    _values[name] = attribute.Value;
            }
        }

        internal string Get(string name)
        {
            return _values.TryGetValue(name, out string value) ? value : null;
        }

        internal static string Text(IAttributeSet attrs, Context context)
        {
            string raw = (attrs as LayoutAttributes)?.Get("text");
            if (raw == null)
                return null;
            if (raw.StartsWith("@string/", StringComparison.Ordinal))
                return context.Resources.GetString(AppRuntime.IdOf("String", raw.Substring("@string/".Length)));
            if (raw.StartsWith("\\@", StringComparison.Ordinal) || raw.StartsWith("\\?", StringComparison.Ordinal))
                raw = raw.Substring(1);
            return raw.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
        }

        internal static int Size(string value)
        {
            switch (value)
            {
                case null:
                case "wrap_content":
                    return ViewGroup.LayoutParams.WrapContent;
                case "match_parent":
                case "fill_parent":
                    return ViewGroup.LayoutParams.MatchParent;
            }
            // Takes the leading number and drops the unit, so "16dp" gives 16 whatever the
            // density, where Android converts dp and sp to pixels. A value with no leading number,
            // such as "@dimen/x", gives WrapContent.
            string digits = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
            return float.TryParse(digits, System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out float number)
                ? (int)number
                : ViewGroup.LayoutParams.WrapContent;
        }
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(MotionEventActions action)
        {
            Action = action;
        }

        public MotionEventActions Action { get; }
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1 << 30,
        AtMost = 2 << 30,
    }

    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = Up | Move
    }

    public class View : Java.Lang.Object
    {
        const int LineHeight = 48;

        readonly Context _context;
        ViewStates _visibility = ViewStates.Visible;
        bool _enabled = true;
        bool _clickable;
        bool _focused;
        ViewGroup.LayoutParams _layoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        IOnClickListener _onClickListener;
        IOnTouchListener _onTouchListener;
        EventHandler _click;

        public View(Context context)
        {
            _context = context;
        }

        internal View(Context context, IAttributeSet attrs) : this(context)
        {
            ApplyAttributes(attrs);
        }

        /// <summary>
        /// The view's id (android:id); 0 when it has none.
        /// </summary>
        internal int Id { get; set; }

        internal ViewGroup ParentGroup { get; set; }

        /// <summary>
        /// The background resource last set (for the host's and tests' eyes only).
        /// </summary>
        internal int BackgroundResource { get; private set; }

        /// <summary>
        /// Reads only id, visibility, enabled, clickable, layout_width and layout_height; Android's
        /// View reads many more attributes, such as padding, background and focusable. A missing
        /// layout_width or layout_height gives WrapContent here, where Android throws at inflation.
        /// </summary>
        internal void ApplyAttributes(IAttributeSet attrs)
        {
            if (attrs is not LayoutAttributes a)
                return;
            string id = a.Get("id");
            if (id != null)
                Id = AppRuntime.IdOf("Id", LayoutInflater.ResourceName(id));
            switch (a.Get("visibility"))
            {
                case "invisible":
                    _visibility = ViewStates.Invisible;
                    break;
                case "gone":
                    _visibility = ViewStates.Gone;
                    break;
            }
            if (a.Get("enabled") == "false")
                _enabled = false;
            if (a.Get("clickable") == "true")
                _clickable = true;
            _layoutParameters = new ViewGroup.LayoutParams(
                LayoutAttributes.Size(a.Get("layout_width")), LayoutAttributes.Size(a.Get("layout_height")));
        }

        public Android.Views.Animations.Animation Animation { get; internal set; }

        public virtual bool Clickable
        {
            get { return _clickable; }
            set { _clickable = value; }
        }

        public Context Context => _context;

        public virtual bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>
        /// Starts true for every view, unlike Android, where a plain View is not focusable by
        /// default.
        /// </summary>
        public virtual bool Focusable { get; set; } = true;

        /// <summary>
        /// Starts true for every view; on Android it starts false except in views such as EditText
        /// that turn it on.
        /// </summary>
        public virtual bool FocusableInTouchMode { get; set; } = true;

        public virtual bool IsFocused => _focused;

        public virtual ViewGroup.LayoutParams LayoutParameters
        {
            get { return _layoutParameters; }
            set { _layoutParameters = value; }
        }

        /// <summary>
        /// Always 0 here; on Android it is the left edge relative to the parent after layout.
        /// </summary>
        public int Left => 0;

        public int MeasuredHeight { get; private set; }

        public int MeasuredWidth { get; private set; }

        public IViewParent Parent => ParentGroup;

        public int Right => Left + Width;

        public int ScrollX { get; internal set; }

        public virtual ViewStates Visibility
        {
            get { return _visibility; }
            set
            {
                ViewStates old = _visibility;
                _visibility = value;
                if (old == ViewStates.Gone && value != ViewStates.Gone)
                    Android.Widget.AdapterView.RecheckSelections(this);
            }
        }

        public int Width => MeasuredWidth;

        /// <summary>
        /// Always null here; Android gives a token while the view is attached to a window.
        /// </summary>
        public IBinder WindowToken => null;

        public event EventHandler Click
        {
            add
            {
                _click += value;
                _clickable = true;
            }
            remove
            {
                _click -= value;
            }
        }

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        /// <summary>Queues the action on the UI thread.</summary>
        public bool Post(Action action)
        {
            AppRuntime.Post(action);
            return true;
        }

        /// <summary>
        /// Runs the click listener and the Click handlers, whether or not the view is clickable.
        /// </summary>
        public virtual bool CallOnClick()
        {
            bool handled = _onClickListener != null || _click != null;
            _onClickListener?.OnClick(this);
            _click?.Invoke(this, EventArgs.Empty);
            return handled;
        }

        public T FindViewById<T>(int id) where T : View
        {
            View view = FindViewById(id);
            if (view == null)
                return null;
            if (view is T typed)
                return typed;
            throw new InvalidCastException("FindViewById<" + typeof(T).Name + ">: view " + AppRuntime.Resolve(id).name
                + " is a " + view.GetType().FullName);
        }

        public View FindViewById(int id)
        {
            if (id == 0)
                return null;
            return FindViewTraversal(id);
        }

        internal virtual View FindViewTraversal(int id)
        {
            return Id == id ? this : null;
        }

        public virtual IList<View> GetFocusables(FocusSearchDirection direction)
        {
            return Walk().Where(v => v.Focusable && v.Visibility == ViewStates.Visible).ToList();
        }

        public static View Inflate(Context context, int resource, ViewGroup root)
        {
            return LayoutInflater.From(context).Inflate(resource, root);
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
            {
                return (size & 0x3FFFFFFF) | (int)mode;
            }
        }

        /// <summary>
        /// A plain model of measuring: a leaf is one line high, a group stacks its visible
        /// children, a gone view measures 0.
        /// </summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Ignores both specs and sets only the height. MeasuredWidth is never set, so it,
            // Width and Right stay 0, whereas Android honours the specs and sets both sizes.
            MeasuredHeight = MeasureHeight();
        }

        internal virtual int MeasureHeight()
        {
            return Visibility == ViewStates.Gone ? 0 : LineHeight;
        }

        protected virtual void OnFinishInflate()
        {
        }

        internal void FinishInflate()
        {
            OnFinishInflate();
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled)
                return _clickable;
            if (e.Action == MotionEventActions.Up && _clickable)
                CallOnClick();
            return _clickable;
        }

        public bool RequestFocus()
        {
            // Checks only this view's own visibility and Focusable. Android also refuses disabled
            // views and, in touch mode, views that are not focusable in touch mode.
            if (Visibility != ViewStates.Visible || !Focusable)
                return false;
            if (_focused)
                return true;
            View root = this;
            while (root.ParentGroup != null)
                root = root.ParentGroup;
            foreach (View other in FocusScope(root))
            {
                if (other._focused)
                    other.SetFocused(false);
            }
            SetFocused(true);
            return true;
        }

        /// <summary>
        /// All views that share one focus with this root: the root's tree, and when the root is
        /// one of the current activity's roots, all of that activity's roots.
        /// </summary>
        static IEnumerable<View> FocusScope(View root)
        {
            var activity = AppRuntime.CurrentActivity;
            if (activity != null && activity.ViewRoots.Contains(root))
                return activity.ViewRoots.ToList().SelectMany(r => r.Walk());
            return root.Walk();
        }

        internal void SetFocused(bool focused)
        {
            if (_focused == focused)
                return;
            _focused = focused;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(focused));
        }

        /// <summary>
        /// Does nothing here; Android schedules a new measure and layout pass.
        /// </summary>
        public virtual void RequestLayout()
        {
        }

        public virtual void SetBackgroundResource(int resid)
        {
            // Records the id only; Android loads the drawable and sets it as the background.
            BackgroundResource = resid;
        }

        public virtual void SetOnClickListener(IOnClickListener l)
        {
            _onClickListener = l;
            if (l != null)
                _clickable = true;
        }

        public virtual void SetOnTouchListener(IOnTouchListener l)
        {
            _onTouchListener = l;
        }

        /// <summary>
        /// Runs the animation at once: its first and last frames, then it is done.
        /// </summary>
        public virtual void StartAnimation(Android.Views.Animations.Animation animation)
        {
            Animation = animation;
            animation.Run(this);
        }

        /// <summary>
        /// This view and every view below it, in tree order.
        /// </summary>
        internal IEnumerable<View> Walk()
        {
            yield return this;
            if (this is ViewGroup group)
            {
                foreach (View child in group.Children.ToList())
                {
                    foreach (View v in child.Walk())
                        yield return v;
                }
            }
        }

        /// <summary>
        /// What the host shows for this view besides id, type and visibility; null for none.
        /// </summary>
        internal virtual string ScreenText => null;

        /// <summary>
        /// True when this view and all its parents are visible.
        /// </summary>
        internal bool IsShown
        {
            get
            {
                for (View v = this; v != null; v = v.ParentGroup)
                {
                    if (v.Visibility != ViewStates.Visible)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// A tap: the touch listener gets a press and a release; when it does not take them, the
        /// view's own touch handling clicks it (if enabled and clickable).
        /// </summary>
        internal bool TouchClick()
        {
            if (!Enabled)
                return false;
            bool down = DispatchTouch(new MotionEvent(MotionEventActions.Down));
            bool up = DispatchTouch(new MotionEvent(MotionEventActions.Up));
            return down || up;
        }

        bool DispatchTouch(MotionEvent e)
        {
            if (_onTouchListener != null && Enabled && _onTouchListener.OnTouch(this, e))
                return true;
            return OnTouchEvent(e);
        }

        internal bool TouchFocus(bool hasFocus)
        {
            if (hasFocus)
                return RequestFocus();
            SetFocused(false);
            return true;
        }

        public class FocusChangeEventArgs : EventArgs
        {
            internal FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }
    }

    public abstract class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        internal ViewGroup(Context context) : base(context)
        {
        }

        internal ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal IReadOnlyList<View> Children => _children;

        public int ChildCount => _children.Count;

        public virtual void AddView(View child, LayoutParams @params)
        {
            child.LayoutParameters = @params;
            AddView(child);
        }

        internal void AddView(View child)
        {
            // Android throws IllegalStateException for this case; this stub throws
            // InvalidOperationException.
            if (child.ParentGroup != null)
                throw new InvalidOperationException("The specified child already has a parent.");
            _children.Add(child);
            child.ParentGroup = this;
            Android.Widget.AdapterView.RecheckSelections(child);
        }

        internal void RemoveView(View child)
        {
            if (_children.Remove(child))
                child.ParentGroup = null;
        }

        public virtual View GetChildAt(int index)
        {
            return index >= 0 && index < _children.Count ? _children[index] : null;
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }

        protected virtual bool OnRequestFocusInDescendants(int direction, Rect previouslyFocusedRect)
        {
            return false;
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
                return this;
            foreach (View child in _children)
            {
                View found = child.FindViewTraversal(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal override int MeasureHeight()
        {
            if (Visibility == ViewStates.Gone)
                return 0;
            int height = 0;
            foreach (View child in _children)
            {
                child.Measure(0, 0);
                height += child.MeasuredHeight;
            }
            return height;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            internal int Width { get; set; }

            public int Height { get; set; }
        }
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public abstract class Window : Java.Lang.Object
    {
        internal Window()
        {
        }

        /// <summary>
        /// Always returns true here; Android returns whether the feature is supported and throws
        /// once content has been added to the window.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId)
        {
            return true;
        }
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    public sealed class WindowMetrics : Java.Lang.Object
    {
        internal WindowMetrics(Rect bounds)
        {
            Bounds = bounds;
        }

        public Rect Bounds { get; }
    }
}
