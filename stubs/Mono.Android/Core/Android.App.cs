// Stands in for Mono.Android's Android.App: Activity (driven by the host's activity stack), Application, ActionBar, Dialog, attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Ok = -1,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public ActivityAttribute()
        {
        }

        public ConfigChanges ConfigurationChanges { get; set; }
        public string Icon { get; set; }
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public ApplicationAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name)
        {
        }

        public string Resource { get; set; }
    }

    public abstract class ActionBar : Java.Lang.Object
    {
        internal ActionBar()
        {
        }

        public abstract void SetCustomView(int resId);
        public abstract void SetDisplayShowCustomEnabled(bool showCustom);
    }

    // An activity's action bar: its custom view becomes one of the activity's view roots.
    internal sealed class ActivityActionBar : ActionBar
    {
        private readonly Activity owner;

        internal ActivityActionBar(Activity owner)
        {
            this.owner = owner;
        }

        public override void SetCustomView(int resId)
        {
            owner.SetActionBarView(LayoutInflater.From(owner).Inflate(resId, null));
        }

        /// <summary>
        /// Does nothing here, so a view passed to SetCustomView always becomes a view root; on
        /// Android this call decides whether the custom view is displayed.
        /// </summary>
        public override void SetDisplayShowCustomEnabled(bool showCustom)
        {
        }
    }

    public class Dialog : Java.Lang.Object
    {
        private readonly Window window = new DialogWindow();

        internal Dialog(Context context)
        {
        }

        public virtual Window Window
        {
            get { return window; }
        }

        private sealed class DialogWindow : Window
        {
        }
    }

    public class AlertDialog : Dialog
    {
        internal AlertDialog(Context context) : base(context)
        {
        }
    }

    public class Application : ContextWrapper
    {
        protected Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
            PerformAttachBaseContext(new ContextImpl(new Resources(new Configuration(AppRuntime.DeviceLocale))));
            AppRuntime.Application = this;
            ResourceIdManager.UpdateIdValues();
        }

        public static Context Context
        {
            get { return AppRuntime.Application; }
        }

        public override Context ApplicationContext
        {
            get { return this; }
        }

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : ContextThemeWrapper
    {
        internal enum LifeState
        {
            Created,
            Started,
            Resumed,
            Paused,
            Stopped,
            Destroyed,
        }

        // The content view, the action-bar custom view and any shown dialog-fragment view.
        internal List<View> ViewRoots = new List<View>();
        internal LifeState State;
        internal bool Finishing;
        internal Activity ResultTarget;
        internal int RequestCode = -1;
        /// <summary>
        /// Starts at 0, the value Mono.Android names Result.Canceled; this stub's Result enum names
        /// only Ok.
        /// </summary>
        internal Result ResultCode = 0;
        internal Intent ResultData;

        private View contentView;
        private View actionBarView;
        private ActionBar actionBar;
        private Application application;
        private IWindowManager windowManager;

        public Activity()
        {
        }

        public virtual ActionBar ActionBar
        {
            // Always creates an action bar on first use; on Android this property gives null when
            // the activity's window has no action bar.
            get { return actionBar ?? (actionBar = new ActivityActionBar(this)); }
        }

        public Application Application
        {
            get { return application; }
        }

        public virtual View CurrentFocus
        {
            get
            {
                foreach (var root in ViewRoots.ToArray())
                {
                    var focused = root?.Walk().FirstOrDefault(v => v.IsFocused);
                    if (focused != null)
                        return focused;
                }
                return null;
            }
        }

        public virtual Intent Intent { get; set; }

        public virtual IWindowManager WindowManager
        {
            get { return windowManager ?? (windowManager = new StandinWindowManager()); }
        }

        internal bool NoHistory
        {
            get { return GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory ?? false; }
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        public virtual View FindViewById(int id)
        {
            foreach (var root in ViewRoots.ToArray())
            {
                var view = root?.FindViewById(id);
                if (view != null)
                    return view;
            }
            return null;
        }

        public virtual void Finish()
        {
            Finishing = true;
            AppRuntime.FinishActivity(this);
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }

        /// <summary>
        /// Ignored here, so no transition animation plays; Android applies the given enter and exit
        /// animations to the next activity change.
        /// </summary>
        public virtual void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        public void RunOnUiThread(Action action)
        {
            if (AppRuntime.IsUiThread)
                action();
            else
                AppRuntime.Post(action);
        }

        public virtual void SetContentView(int layoutResID)
        {
            var view = LayoutInflater.From(this).Inflate(layoutResID, null);
            if (contentView != null)
                ViewRoots.Remove(contentView);
            contentView = view;
            ViewRoots.Insert(0, view);
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            AppRuntime.StartActivity(this, intent, requestCode);
        }

        internal void SetActionBarView(View view)
        {
            if (actionBarView != null)
                ViewRoots.Remove(actionBarView);
            actionBarView = view;
            ViewRoots.Insert(contentView != null ? 1 : 0, view);
        }

        internal void SetApplication(Application app)
        {
            application = app;
        }

        internal void PerformCreate()
        {
            State = LifeState.Created;
            // Always passes a null bundle, so OnCreate never receives saved instance state, unlike
            // Android, which passes the saved state when an activity is re-created.
            OnCreate(null);
        }

        internal void PerformStart()
        {
            State = LifeState.Started;
            OnStart();
        }

        internal void PerformResume()
        {
            State = LifeState.Resumed;
            OnResume();
        }

        internal void PerformPause()
        {
            State = LifeState.Paused;
            OnPause();
        }

        internal void PerformStop()
        {
            State = LifeState.Stopped;
            OnStop();
        }

        internal void PerformDestroy()
        {
            State = LifeState.Destroyed;
            OnDestroy();
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }
    }
}
