// Stands in for the Android Support v4 library's Android.Support.V4.View: ViewPager and its adapter.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal PagerAdapter()
        {
        }

        public abstract int Count { get; }

        /// <summary>
        /// Makes the page at a position and attaches its view to the pager; returns the page.
        /// </summary>
        internal abstract object InstantiatePage(ViewPager pager, int position);

        internal abstract void DestroyPage(ViewPager pager, int position, object page);

        internal abstract Android.Views.View PageView(object page);
    }

    /// <summary>
    /// Keeps the current page and one on each side made and attached as its children; the page
    /// shown is the current item.
    /// </summary>
    public class ViewPager : ViewGroup
    {
        PagerAdapter _adapter;
        int _current;
        readonly SortedDictionary<int, object> _pages = new SortedDictionary<int, object>();

        internal ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual PagerAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                if (_adapter != null)
                {
                    foreach (var page in _pages.ToList())
                        _adapter.DestroyPage(this, page.Key, page.Value);
                    _pages.Clear();
                }
                _adapter = value;
                _current = 0;
                if (_adapter != null)
                    Populate();
            }
        }

        internal int CurrentItem => _current;

        /// <summary>
        /// The view of the page shown (the pager's other children are the pages kept beside it).
        /// </summary>
        internal Android.Views.View CurrentPageView
            => _adapter != null && _pages.TryGetValue(_current, out object page) ? _adapter.PageView(page) : null;

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public virtual void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count <= 0)
                return;
            item = Math.Clamp(item, 0, _adapter.Count - 1);
            if (item == _current && _pages.ContainsKey(item))
                return;
            _current = item;
            Populate();
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        /// <summary>
        /// Pages that left the window around the current item lose their views; pages that
        /// entered it are made: the current one first, then the one before, then the one after.
        /// </summary>
        void Populate()
        {
            int count = _adapter.Count;
            foreach (var page in _pages.ToList())
            {
                if (Math.Abs(page.Key - _current) > 1 || page.Key >= count)
                {
                    _pages.Remove(page.Key);
                    _adapter.DestroyPage(this, page.Key, page.Value);
                }
            }
            foreach (int position in new[] { _current, _current - 1, _current + 1 })
            {
                if (position < 0 || position >= count || _pages.ContainsKey(position))
                    continue;
                _pages[position] = _adapter.InstantiatePage(this, position);
            }
        }

        internal override string ScreenText => _adapter == null ? null : "page " + _current + " of " + _adapter.Count;

        /// <summary>
        /// A user's swipe or tab pick: shows page n.
        /// </summary>
        internal bool TouchPage(int n)
        {
            if (_adapter == null || n < 0 || n >= _adapter.Count)
                throw new ArgumentOutOfRangeException(nameof(n), "no page " + n);
            SetCurrentItem(n, true);
            return true;
        }

        public class PageSelectedEventArgs : EventArgs
        {
            internal PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }
}
