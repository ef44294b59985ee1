// Stands in for the Android Support v4 library's Android.Support.V4.App: fragments, their manager and transactions, FragmentActivity.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Views;

namespace Android.Support.V4.App
{
    public class ActivityCompat : ContextCompat
    {
        internal ActivityCompat()
        {
        }

        /// <summary>
        /// Every permission is already granted here: nothing to ask.
        /// </summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
        }
    }

    public class DialogFragment : Fragment
    {
        public Android.App.Dialog Dialog { get; internal set; }

        /// <summary>
        /// Closes the dialog: its view leaves the activity's roots and the fragment is destroyed.
        /// </summary>
        public virtual void Dismiss()
        {
            (FragmentManager as FragmentManagerImpl)?.Remove(this);
        }

        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            var record = (BackStackRecord)transaction;
            record.Add(this, null, tag);
            return record.Commit();
        }

        /// <summary>
        /// The Back key while a dialog fragment is shown closes the top one; false when none is
        /// shown in the activity.
        /// </summary>
        internal static bool DismissTop(Android.App.Activity activity)
        {
            var manager = (activity as FragmentActivity)?.ExistingFragmentManager;
            DialogFragment top = manager?.Fragments.OfType<DialogFragment>().LastOrDefault();
            if (top == null)
                return false;
            top.Dismiss();
            return true;
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public Fragment()
        {
        }

        public FragmentActivity Activity { get; internal set; }

        public Context Context => Activity;

        public FragmentManager FragmentManager { get; internal set; }

        public Resources Resources => Activity?.Resources;

        /// <summary>
        /// The view made by OnCreateView while the fragment's view exists.
        /// </summary>
        internal Android.Views.View RootView { get; set; }

        internal string Tag { get; set; }

        internal bool Created { get; set; }

        internal bool Destroyed { get; set; }

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        public string GetText(int resId)
        {
            return Resources.GetString(resId);
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
        }
    }

    public class FragmentActivity : Android.App.Activity
    {
        FragmentManagerImpl _fragmentManager;

        public virtual FragmentManager SupportFragmentManager
        {
            get { return _fragmentManager ?? (_fragmentManager = new FragmentManagerImpl(this)); }
        }

        internal FragmentManagerImpl ExistingFragmentManager => _fragmentManager;

        internal bool IsStarted => State == LifeState.Started || State == LifeState.Resumed;

        /// <summary>
        /// Fragments start with their activity (after the activity's own start code that runs
        /// before base.OnStart).
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            _fragmentManager?.DispatchStart();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _fragmentManager?.DispatchDestroy();
        }
    }

    public abstract class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager()
        {
        }

        public abstract FragmentTransaction BeginTransaction();

        public abstract Fragment FindFragmentByTag(string tag);
    }

    /// <summary>
    /// An activity's fragments and the lifecycle they go through: added fragments are created
    /// (OnCreate), get their view (OnCreateView, attached to its container or, for dialogs, to
    /// the activity's roots, then OnViewCreated, OnActivityCreated) and start with the activity.
    /// </summary>
    internal sealed class FragmentManagerImpl : FragmentManager
    {
        readonly FragmentActivity _activity;
        readonly List<Fragment> _fragments = new List<Fragment>();

        internal FragmentManagerImpl(FragmentActivity activity)
        {
            _activity = activity;
        }

        internal IReadOnlyList<Fragment> Fragments => _fragments;

        public override FragmentTransaction BeginTransaction()
        {
            return new BackStackRecord(this);
        }

        public override Fragment FindFragmentByTag(string tag)
        {
            return _fragments.LastOrDefault(f => f.Tag == tag);
        }

        internal void Add(Fragment fragment, ViewGroup container, string tag)
        {
            if (_fragments.Contains(fragment))
                throw new InvalidOperationException("Fragment already added: " + fragment.GetType().Name);
            fragment.Activity = _activity;
            fragment.FragmentManager = this;
            fragment.Tag = tag;
            fragment.Destroyed = false;
            _fragments.Add(fragment);
            if (fragment is DialogFragment dialog)
                dialog.Dialog = new Android.App.Dialog(_activity);
            fragment.Created = true;
            fragment.OnCreate(null);
            CreateView(fragment, container);
        }

        /// <summary>
        /// Builds the fragment's view into its container (a dialog's into the activity's roots),
        /// then OnViewCreated, OnActivityCreated, and OnStart when the activity has started.
        /// </summary>
        internal void CreateView(Fragment fragment, ViewGroup container)
        {
            var view = fragment.OnCreateView(LayoutInflater.From(_activity), container, null);
            fragment.RootView = view;
            if (view != null)
            {
                if (fragment is DialogFragment)
                    _activity.ViewRoots.Add(view);
                else if (container != null)
                    container.AddView(view);
                fragment.OnViewCreated(view, null);
            }
            fragment.OnActivityCreated(null);
            if (_activity.IsStarted)
                fragment.OnStart();
        }

        /// <summary>
        /// Takes the fragment's view away; the fragment itself stays (FragmentPagerAdapter's
        /// detach).
        /// </summary>
        internal void DestroyView(Fragment fragment)
        {
            var view = fragment.RootView;
            if (view == null)
                return;
            fragment.RootView = null;
            if (view.ParentGroup != null)
                view.ParentGroup.RemoveView(view);
            _activity.ViewRoots.Remove(view);
        }

        internal void Remove(Fragment fragment)
        {
            if (!_fragments.Remove(fragment))
                return;
            DestroyView(fragment);
            Destroy(fragment);
        }

        static void Destroy(Fragment fragment)
        {
            if (fragment.Destroyed)
                return;
            fragment.Destroyed = true;
            fragment.OnDestroy();
        }

        internal void DispatchStart()
        {
            foreach (var fragment in _fragments.ToList())
            {
                if (fragment.RootView != null)
                    fragment.OnStart();
            }
        }

        internal void DispatchDestroy()
        {
            foreach (var fragment in _fragments.ToList())
            {
                DestroyView(fragment);
                Destroy(fragment);
            }
            _fragments.Clear();
        }
    }

    public abstract class FragmentPagerAdapter : PagerAdapter
    {
        readonly FragmentManager _fragmentManager;

        public FragmentPagerAdapter(FragmentManager fm)
        {
            _fragmentManager = fm;
        }

        public abstract Fragment GetItem(int position);

        /// <summary>
        /// The page's fragment comes back from the manager when it was made before (its view is
        /// made again), else GetItem makes it and it is added, as FragmentPagerAdapter does.
        /// </summary>
        internal override object InstantiatePage(ViewPager pager, int position)
        {
            var manager = (FragmentManagerImpl)_fragmentManager;
            string tag = "android:switcher:" + pager.Id + ":" + position;
            var fragment = manager.FindFragmentByTag(tag);
            if (fragment != null)
                manager.CreateView(fragment, pager);
            else
                manager.Add(GetItem(position), pager, tag);
            return fragment ?? manager.FindFragmentByTag(tag);
        }

        internal override Android.Views.View PageView(object page)
        {
            return ((Fragment)page).RootView;
        }

        internal override void DestroyPage(ViewPager pager, int position, object page)
        {
            ((FragmentManagerImpl)_fragmentManager).DestroyView((Fragment)page);
        }
    }

    public abstract class FragmentTransaction : Java.Lang.Object
    {
        internal FragmentTransaction()
        {
        }
    }

    /// <summary>
    /// A transaction: its adds run when it is committed.
    /// </summary>
    internal sealed class BackStackRecord : FragmentTransaction
    {
        readonly FragmentManagerImpl _manager;
        readonly List<(Fragment fragment, ViewGroup container, string tag)> _adds = new List<(Fragment, ViewGroup, string)>();
        bool _committed;

        internal BackStackRecord(FragmentManagerImpl manager)
        {
            _manager = manager;
        }

        internal BackStackRecord Add(Fragment fragment, ViewGroup container, string tag)
        {
            _adds.Add((fragment, container, tag));
            return this;
        }

        internal int Commit()
        {
            if (_committed)
                throw new InvalidOperationException("commit already called");
            _committed = true;
            foreach (var (fragment, container, tag) in _adds)
                _manager.Add(fragment, container, tag);
            return -1;
        }
    }
}
