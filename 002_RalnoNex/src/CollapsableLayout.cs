/*
 * A RelativeLayout that animates itself shut or open through ExtensionAnimations. Each constructor
 * keeps its context in mContext, and both Toggle overloads choose the animation from the current
 * visibility.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Animation = Android.Views.Animations.Animation;

namespace RalnoNex
{
  public class CollapsableLayout : RelativeLayout
  {
    public Context mContext;

    public CollapsableLayout(Context context) : base(context) {
      mContext = context;
    }

    public CollapsableLayout(Context context, IAttributeSet attrs) : base(context, attrs) {
      mContext = context;
    }

    public CollapsableLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
      mContext = context;
    }

    /// <summary>
    /// Only Visible counts as shown and collapses; Invisible and Gone both expand.
    /// </summary>
    public void Toggle() {
      if (Visibility == ViewStates.Visible)
        ExtensionAnimations.Collapse(this);
      else
        ExtensionAnimations.Expand(this);
    }

    /// <summary>
    /// This signature lets Toggle be attached directly to an event such as a click.
    /// </summary>
    public void Toggle(object obj, EventArgs e) {
      Toggle();
    }
  }
}
