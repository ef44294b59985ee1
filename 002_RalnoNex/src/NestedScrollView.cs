using System;

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace RalnoNex
{
    /// <summary>
    /// Class that inherits from ScrollView and allows the nested scrolling.
    /// </summary>
	public class NestedScrollView : ScrollView
    {
        public NestedScrollView(Context context) : base(context)
        {

        }

        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        public NestedScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {

        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            switch (ev.Action)
            {
                // Feeding Down to the ScrollView starts its own gesture tracking without
                // intercepting the touch.
                case MotionEventActions.Down:
                    // if we start the touch, let our parent
                    // carry on
                    base.OnTouchEvent(ev);
                    break;

                case MotionEventActions.Move:
                    // if it was a move, let parent have a go
                    return false;

                case MotionEventActions.Cancel:
                    // if the parent want it, its his!
                    base.OnTouchEvent(ev);
                    break;

                case MotionEventActions.Up:
                    // let the parent have a go
                    return false;
            }

            // Always returns false, so children keep receiving the touch events.
            return false;
        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            base.OnTouchEvent(ev);

            // Every touch event also triggers a click on the parent, assuming the parent is a
            // View.
            if (Parent != null)
                (Parent as View).CallOnClick();

            return true;
        }
    }
}
