// Stands in for Mono.Android's Android.Views.Animations: animations run at once (first and last frame).
using Android.Content;
using Android.Runtime;

namespace Android.Views.Animations
{
    public abstract class Animation : Java.Lang.Object
    {
        public Animation()
        {
        }

        public virtual long Duration { get; set; }

        internal bool Cancelled { get; private set; }

        /// <summary>
        /// True for animations that repeat until cancelled (loaded from an XML with repeatCount).
        /// </summary>
        internal virtual bool RunsUntilCancelled => false;

        View _view;

        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t)
        {
        }

        public virtual void Cancel()
        {
            Cancelled = true;
            if (_view != null && _view.Animation == this)
                _view.Animation = null;
        }

        public virtual bool WillChangeBounds()
        {
            return false;
        }

        /// <summary>
        /// Started on a view: applies the first and the last frame at once, and the view is done
        /// animating (an endless animation stays on the view until cancelled).
        /// </summary>
        internal void Run(View view)
        {
            _view = view;
            Cancelled = false;
            var t = new Transformation();
            ApplyTransformation(0f, t);
            if (RunsUntilCancelled)
                return;
            ApplyTransformation(1f, t);
            if (view.Animation == this)
                view.Animation = null;
        }
    }

    /// <summary>
    /// An animation read from Resources/anim (rotate, slide, ...): nothing to draw here.
    /// </summary>
    internal sealed class XmlAnimation : Animation
    {
        readonly bool _endless;

        internal XmlAnimation(bool endless)
        {
            _endless = endless;
        }

        internal override bool RunsUntilCancelled => _endless;
    }

    public class AnimationUtils : Java.Lang.Object
    {
        internal AnimationUtils()
        {
        }

        public static Animation LoadAnimation(Context context, int id)
        {
            bool endless = false;
            var (_, name) = AppRuntime.Resolve(id);
            string path = name == null ? null : AppRuntime.FindResourceFile("anim", name);
            if (path != null)
            {
                string text = System.IO.File.ReadAllText(path);
                endless = text.Contains("repeatCount=\"infinite\"") || text.Contains("repeatCount=\"-1\"");
            }
            return new XmlAnimation(endless);
        }
    }

    public class Transformation : Java.Lang.Object
    {
        internal Transformation()
        {
        }
    }
}
