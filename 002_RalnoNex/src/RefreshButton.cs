/*
 * An image button that spins while a refresh runs. Refresh starts the rotate animation and
 * disables clicks, and StopRefresh cancels it and enables them again. The _isRefreshing flag turns
 * repeated calls to either method into no-ops until the other one is called.
 */
using Android.Content;
using Android.Views;
using Android.Views.Animations;
using Android.Util;
using Android.Runtime;
using Android.Widget;

namespace RalnoNex
{
    public class RefreshButton : ImageButton
    {
        public Context? mContext;
        readonly Animation _refreshAnimation;
        bool _isRefreshing;

        public RefreshButton(Context context) : base(context)
        {
            mContext = context;
            _refreshAnimation = AnimationUtils.LoadAnimation(mContext, Resource.Animation.rotate);
        }

        public RefreshButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            mContext = context;
            _refreshAnimation = AnimationUtils.LoadAnimation(mContext, Resource.Animation.rotate);
        }

        public RefreshButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            mContext = context;
            _refreshAnimation = AnimationUtils.LoadAnimation(mContext, Resource.Animation.rotate);
        }

        public void Refresh()
        {
            if (!_isRefreshing)
            {
                _isRefreshing = true;
                Clickable = false;
                // The animation is loaded once in each constructor and reused for every refresh.
                StartAnimation(_refreshAnimation);
            }
        }

        public void StopRefresh()
        {
            if (_isRefreshing)
            {
                _isRefreshing = false;
                Clickable = true;
                // Cancels whatever animation is currently set on the view, which is the rotation
                // from Refresh unless another was set since.
                Animation?.Cancel();
            }
        }
    }
}
