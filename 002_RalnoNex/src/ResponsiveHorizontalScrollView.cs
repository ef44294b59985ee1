/*
 * A horizontal scroll view whose single child is a ViewGroup of tabs. It computes how far it can
 * scroll (child width minus its own width) and counts the tabs. It scrolls smoothly to the start,
 * to the end, or so that a given visible tab is centred. Descendants are never given focus by the
 * view itself, and it reports no focusables. ScrollToTab is therefore what moves focus, by
 * requesting it on the tab it centres.
 */
using Android.Views.Animations;
using Android.Views;
using Android.Animation;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.App;
using Android.Util;
using Android.Widget;

namespace RalnoNex
{
    public class ResponsiveHorizontalScrollView : HorizontalScrollView
    {
        public ResponsiveHorizontalScrollView(Context context) : base(context) { }

        public ResponsiveHorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ResponsiveHorizontalScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected ResponsiveHorizontalScrollView(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Furthest ScrollX, or 0 with no child. Example: a child 1200 wide in a view 400 wide
        /// gives 800; it is negative when the child is narrower than the view.
        /// </summary>
        public int MaxWidth => this != null && ChildCount > 0 ? GetChildAt(0)!.MeasuredWidth - MeasuredWidth : 0;

        /// <summary>
        /// Expects the first child to be a ViewGroup; the cast throws otherwise.
        /// </summary>
        public int TabCount => this != null && ChildCount > 0 ? ((ViewGroup)GetChildAt(0))!.ChildCount : 0;

        /// <summary>
        /// Returns true, meaning focus is reported as taken, without moving it to any descendant.
        /// </summary>
        protected override bool OnRequestFocusInDescendants(int direction, Rect previouslyFocusedRect)
        {
            return true;
        }

        public override IList<View> GetFocusables([GeneratedEnum] FocusSearchDirection direction)
        {
            return new List<View>();
        }

        /// <summary>
        /// height is used as the y target of the scroll.
        /// </summary>
        public void ScrollToStart(int height) => SmoothScrollTo(0, height);

        public void ScrollToEnd(int height) => SmoothScrollTo(MaxWidth, height);

        /// <summary>
        /// position counts visible tabs only. With tabs [visible, gone, visible], position 1
        /// centres the third child.
        /// </summary>
        public void ScrollToTab(int position)
        {
            if (position >= 0 && position < TabCount)
            {
                View child = new View(Context);
                int visTabCtr = -1;
                for (int i = 0; i < TabCount; i++)
                {
                    child = ((ViewGroup)GetChildAt(0))!.GetChildAt(i);
                    if (child.Visibility == ViewStates.Visible)
                    {
                        visTabCtr++;
                        if (visTabCtr == position)
                            break;
                    }
                }

                // Fewer visible tabs than the position, so there is nothing to centre on.
                if (visTabCtr != position)
                    return;

                int right = child.Right;
                int left = child.Left;

                // Scrolls so the tab's midpoint sits at the view's centre. Example: Left 500,
                // Right 700 and Width 400 give (1200 - 400) / 2 = 400.
                SmoothScrollTo((right + left - Width) / 2, 0);

                child.RequestFocus();
            }
        }

        public bool IsAtStart => ScrollX == 0;

        /// <summary>
        /// Exact pixel match against MaxWidth.
        /// </summary>
        public bool IsAtEnd => ScrollX == MaxWidth;
    }
}
