// Stands in for Mono.Android's Android.Widget: the framework widgets as plain holders of their state.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        readonly HashSet<int> _checked = new HashSet<int>();

        internal AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal IReadOnlyCollection<int> CheckedPositions => _checked;

        /// <summary>
        /// Records the position whatever the choice mode. Android ignores the call when the list's
        /// choice mode is none, and in single-choice mode checking one position unchecks the
        /// others.
        /// </summary>
        public virtual void SetItemChecked(int position, bool value)
        {
            if (value)
                _checked.Add(position);
            else
                _checked.Remove(position);
        }
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        internal AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// A new adapter selects its first item, which is reported to ItemSelected once the UI
        /// thread is free (as after Android's next layout).
        /// </summary>
        public virtual ISpinnerAdapter Adapter
        {
            get { return (ISpinnerAdapter)AdapterObject; }
            set
            {
                SetAdapterObject(value);
                ResetSelection();
            }
        }

        internal override bool ReportsSelection => true;

        internal override string ScreenText
        {
            get
            {
                int position = SelectedItemPosition;
                return position < 0 ? "(nothing selected)" : "[" + position + "] " + RowText(position);
            }
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        BaseAdapter _adapter;
        int _selected = -1;
        int _reportedSelection = -1;
        bool _checkPosted;

        internal AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal object AdapterObject => _adapter;

        internal void SetAdapterObject(object adapter)
        {
            if (_adapter != null)
                _adapter.DataSetChanged -= OnDataSetChanged;
            _adapter = adapter as BaseAdapter;
            // Android accepts any adapter that implements the interface; this stub takes only
            // BaseAdapter subclasses and throws NotSupportedException for any other.
            if (adapter != null && _adapter == null)
                throw new NotSupportedException("Only adapters derived from BaseAdapter are supported here");
            if (_adapter != null)
                _adapter.DataSetChanged += OnDataSetChanged;
        }

        internal int ItemCount => _adapter?.Count ?? 0;

        /// <summary>
        /// Spinners report a changed selection to ItemSelected; lists do not.
        /// </summary>
        internal virtual bool ReportsSelection => false;

        public virtual int SelectedItemPosition => _selected;

        public virtual void SetSelection(int position)
        {
            if (position < 0 || position >= ItemCount)
                return;
            _selected = position;
            ScheduleSelectionCheck();
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal void ResetSelection()
        {
            _reportedSelection = -1;
            _selected = ItemCount > 0 ? 0 : -1;
            ScheduleSelectionCheck();
        }

        void OnDataSetChanged(object sender, EventArgs e)
        {
            int count = ItemCount;
            if (count == 0)
                _selected = -1;
            else if (_selected < 0)
                _selected = 0;
            else if (_selected >= count)
                _selected = count - 1;
            ScheduleSelectionCheck();
        }

        void ScheduleSelectionCheck()
        {
            if (!ReportsSelection || _checkPosted)
                return;
            _checkPosted = true;
            AppRuntime.Post(CheckSelectionChanged);
        }

        /// <summary>
        /// As on Android, where the report comes with the spinner's layout: a spinner inside a
        /// gone view, or not attached to an activity, reports once it is shown and attached.
        /// </summary>
        void CheckSelectionChanged()
        {
            _checkPosted = false;
            if (_selected == _reportedSelection || !IsLaidOut)
                return;
            _reportedSelection = _selected;
            if (_selected >= 0)
                ItemSelected?.Invoke(this, new ItemSelectedEventArgs(_selected));
        }

        bool IsLaidOut
        {
            get
            {
                View root = this;
                for (View v = this; v != null; v = v.ParentGroup)
                {
                    if (v.Visibility == ViewStates.Gone)
                        return false;
                    root = v;
                }
                return AppRuntime.BackStack.Any(a => a.ViewRoots.Contains(root));
            }
        }

        /// <summary>
        /// A view was shown or attached: spinners below it with an unreported selection report
        /// it.
        /// </summary>
        internal static void RecheckSelections(View view)
        {
            foreach (var adapterView in view.Walk().OfType<AdapterView>())
            {
                if (adapterView._selected != adapterView._reportedSelection)
                    adapterView.ScheduleSelectionCheck();
            }
        }

        /// <summary>
        /// The texts of the row the adapter builds for a position.
        /// </summary>
        internal string RowText(int position)
        {
            View row = _adapter?.GetView(position, null, this);
            if (row == null)
                return "";
            return string.Join(" ", row.Walk().OfType<TextView>()
                .Where(t => t.Visibility == ViewStates.Visible && !string.IsNullOrEmpty(t.Text))
                .Select(t => t.Text));
        }

        /// <summary>
        /// A user's pick in a spinner: selects the position (ItemSelected follows on the UI
        /// thread when the selection changed).
        /// </summary>
        internal bool TouchSelect(int position)
        {
            if (!Enabled)
                return false;
            if (position < 0 || position >= ItemCount)
                throw new ArgumentOutOfRangeException(nameof(position), "no item " + position + " (" + ItemCount + " items)");
            SetSelection(position);
            return true;
        }

        /// <summary>
        /// A user's tap on a list row: the row is built with the adapter's GetView and ItemClick
        /// gets it.
        /// </summary>
        internal bool TouchItem(int position)
        {
            if (!Enabled)
                return false;
            if (position < 0 || position >= ItemCount)
                throw new ArgumentOutOfRangeException(nameof(position), "no item " + position + " (" + ItemCount + " items)");
            View row = _adapter.GetView(position, null, this);
            ItemClick?.Invoke(this, new ItemClickEventArgs(position, row));
            return true;
        }

        public class ItemClickEventArgs : EventArgs
        {
            internal ItemClickEventArgs(int position, View view)
            {
                Position = position;
                View = view;
            }

            public int Position { get; }

            public View View { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            internal ItemSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : IAdapter
    {
        internal AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal BaseAdapter()
        {
        }

        internal event EventHandler DataSetChanged;

        public abstract int Count { get; }

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual void NotifyDataSetChanged()
        {
            DataSetChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public BaseAdapter()
        {
        }

        public abstract T this[int position] { get; }
    }

    public class Button : TextView
    {
        internal Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }
    }

    public class DatePicker : FrameLayout
    {
        DateTime _date = DateTime.Today;

        internal DatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual int DayOfMonth => _date.Day;

        /// <summary>
        /// 0 = January.
        /// </summary>
        public virtual int Month => _date.Month - 1;

        public virtual int Year => _date.Year;

        public virtual void UpdateDate(int year, int month, int dayOfMonth)
        {
            _date = new DateTime(year, month + 1, dayOfMonth);
        }

        internal override string ScreenText => _date.ToString("yyyy-MM-dd");

        /// <summary>
        /// A user's pick; month is the calendar month, 1 to 12.
        /// </summary>
        internal bool TouchDate(int year, int month, int dayOfMonth)
        {
            if (!Enabled)
                return false;
            UpdateDate(year, month - 1, dayOfMonth);
            return true;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        internal FrameLayout(Context context) : base(context)
        {
        }

        internal FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        protected HorizontalScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(null)
        {
        }

        public void SmoothScrollBy(int dx, int dy)
        {
            SmoothScrollTo(ScrollX + dx, 0);
        }

        public void SmoothScrollTo(int x, int y)
        {
            // Jumps at once with no animation, where Android scrolls smoothly. Measure here never
            // sets a measured width, so both widths are 0, max is 0 and ScrollX stays 0.
            View child = GetChildAt(0);
            int max = child == null ? 0 : Math.Max(0, child.MeasuredWidth - MeasuredWidth);
            ScrollX = Math.Clamp(x, 0, max);
        }
    }

    public interface IAdapter
    {
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
            Clickable = true;
        }
    }

    public class ImageView : View
    {
        internal ImageView(Context context) : base(context)
        {
        }

        internal ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// The image resource last set (for the host's and tests' eyes only).
        /// </summary>
        internal int ImageResource { get; private set; }

        public virtual void SetImageResource(int resId)
        {
            // Records the id only; Android loads the drawable and displays it.
            ImageResource = resId;
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if ((attrs as LayoutAttributes)?.Get("orientation") == "vertical")
                Orientation = Orientation.Vertical;
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public virtual Orientation Orientation { get; set; } = Orientation.Horizontal;

        internal override int MeasureHeight()
        {
            if (Orientation == Orientation.Vertical || Visibility == ViewStates.Gone)
                return base.MeasureHeight();
            int height = 0;
            for (int i = 0; i < ChildCount; i++)
            {
                View child = GetChildAt(i);
                child.Measure(0, 0);
                height = Math.Max(height, child.MeasuredHeight);
            }
            return height;
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class ListView : AbsListView
    {
        internal ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual IListAdapter Adapter
        {
            get { return (IListAdapter)AdapterObject; }
            set { SetAdapterObject(value); }
        }

        internal override string ScreenText
        {
            get
            {
                int count = ItemCount;
                if (count == 0)
                    return "(empty)";
                return string.Join("; ", Enumerable.Range(0, count).Select(i => "[" + i + "] " + RowText(i)));
            }
        }
    }

    public class NumberPicker : LinearLayout
    {
        int _min;
        int _max;
        int _value;

        internal NumberPicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual int MaxValue
        {
            get { return _max; }
            set
            {
                // Negative values are accepted here, where Android throws
                // IllegalArgumentException. A max below the min also pulls the min down with it,
                // which Android does not do.
                _max = value;
                if (_min > _max)
                    _min = _max;
                _value = Math.Clamp(_value, _min, _max);
            }
        }

        public virtual int MinValue
        {
            get { return _min; }
            set
            {
                // Negative values are accepted here, where Android throws
                // IllegalArgumentException. A min above the max also pushes the max up with it,
                // which Android does not do.
                _min = value;
                if (_max < _min)
                    _max = _min;
                _value = Math.Clamp(_value, _min, _max);
            }
        }

        public virtual int Value
        {
            get { return _value; }
            set { _value = Math.Clamp(value, _min, _max); }
        }

        public event EventHandler<ValueChangeEventArgs> ValueChanged;

        internal override string ScreenText => _value + " (" + _min + ".." + _max + ")";

        /// <summary>
        /// A user's pick: ValueChanged fires when the value changes.
        /// </summary>
        internal bool TouchValue(int value)
        {
            if (!Enabled)
                return false;
            if (value < _min || value > _max)
                throw new ArgumentOutOfRangeException(nameof(value), value + " is outside " + _min + ".." + _max);
            int old = _value;
            _value = value;
            if (old != value)
                ValueChanged?.Invoke(this, new ValueChangeEventArgs(old, value));
            return true;
        }

        public class ValueChangeEventArgs : EventArgs
        {
            internal ValueChangeEventArgs(int oldVal, int newVal)
            {
                OldVal = oldVal;
                NewVal = newVal;
            }

            internal int OldVal { get; }

            internal int NewVal { get; }
        }
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public class ProgressBar : View
    {
        internal ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }
    }

    public class Spinner : AbsSpinner
    {
        internal Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class TextView : View
    {
        string _text = "";

        public TextView(Context context) : base(context)
        {
        }

        internal TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            string text = LayoutAttributes.Text(attrs, context);
            if (text != null)
                Text = text;
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(null)
        {
        }

        public virtual InputTypes InputType { get; set; } = InputTypes.ClassText;

        /// <summary>
        /// The text size last set, in the unit given (for the host's and tests' eyes only).
        /// </summary>
        internal float TextSize { get; private set; }

        /// <summary>
        /// Every assignment, even of the same text, raises TextChanged, as Android's setText does.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                string old = _text;
                _text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs());
                OnTextChanged(new Java.Lang.CharSequence(_text), 0, old.Length, _text.Length);
            }
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        protected virtual void OnTextChanged(Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter)
        {
        }

        public void SetText(int resid)
        {
            Text = Context.Resources.GetString(resid);
        }

        public virtual void SetTextSize(ComplexUnitType unit, float size)
        {
            // Records the size only and ignores the unit. Android converts the size to pixels by
            // the unit and lays the text out again.
            TextSize = size;
        }

        internal override string ScreenText => _text;

        /// <summary>
        /// A user's typing: the field's text becomes the text typed.
        /// </summary>
        internal bool TouchType(string text)
        {
            if (!Enabled)
                return false;
            Text = text;
            return true;
        }
    }

    public class Toast : Java.Lang.Object
    {
        readonly Context _context;
        string _text;

        public Toast(Context context)
        {
            _context = context;
        }

        public virtual ToastLength Duration { get; set; }

        public virtual View View { get; set; }

        public static Toast MakeText(Context context, int resId, ToastLength duration)
        {
            return MakeText(context, context.Resources.GetString(resId), duration);
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(context) { _text = text, Duration = duration };
        }

        /// <summary>
        /// Prints "toast: text"; for a toast with its own view, the texts of its visible text views.
        /// </summary>
        public virtual void Show()
        {
            string text = _text;
            if (View != null)
            {
                text = string.Join(" ", View.Walk().OfType<TextView>()
                    .Where(t => t.IsShown && !string.IsNullOrEmpty(t.Text))
                    .Select(t => t.Text));
            }
            // Duration plays no part here, whereas Android keeps the toast on screen for a short
            // or long time.
            AppRuntime.Print("toast: " + text);
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }
}
