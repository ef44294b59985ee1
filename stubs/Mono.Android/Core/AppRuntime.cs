// Stand-in machinery (not Android API): the host's UI thread queue, output, resource ids, activity stack and broadcasts.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Java.Util;

namespace Android.Runtime
{
    internal static class AppRuntime
    {
        private sealed class WorkItem
        {
            internal long Due;
            internal long Sequence;
            internal Action Action;
        }

        private sealed class Registration
        {
            internal Context Context;
            internal BroadcastReceiver Receiver;
            internal IntentFilter Filter;
        }

        private static readonly object gate = new object();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static readonly List<WorkItem> queue = new List<WorkItem>();
        private static readonly List<Activity> backStack = new List<Activity>();
        private static readonly List<Registration> receivers = new List<Registration>();
        private static readonly object outputGate = new object();
        private static long sequence;
        private static long lastActivityMs;
        private static bool running;
        private static Thread uiThread;
        private static Application application;
        private static Type resourceClass;
        private static Dictionary<int, (string kind, string name)> namesById;
        private static Dictionary<(string kind, string name), int> idsByName;

        // The stand-in device's locale.
        internal static Locale DeviceLocale
        {
            // The locale is fixed at en-US whatever the host machine uses, and each read builds a
            // new Locale.
            get { return new Locale("en", "US"); }
        }

        // Receives every printed line (the host sets it).
        internal static Action<string> Output { get; set; }

        // ---- UI thread queue ----

        internal static bool IsUiThread
        {
            get { return Thread.CurrentThread == uiThread; }
        }

        internal static void Post(Action a)
        {
            PostDelayed(a, 0);
        }

        internal static void PostDelayed(Action a, long ms)
        {
            if (a == null)
                return;
            lock (gate)
            {
                var item = new WorkItem { Due = clock.ElapsedMilliseconds + Math.Max(0, ms), Sequence = sequence++, Action = a };
                int index = queue.Count;
                while (index > 0 && queue[index - 1].Due > item.Due)
                    index--;
                queue.Insert(index, item);
                Monitor.PulseAll(gate);
            }
        }

        // Runs the queue on the calling thread (which becomes the UI thread) until the token is cancelled.
        internal static void RunLoop(CancellationToken token)
        {
            uiThread = Thread.CurrentThread;
            // As on Android, await on the UI thread continues on the UI thread.
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
            while (!token.IsCancellationRequested)
            {
                WorkItem item = null;
                lock (gate)
                {
                    var now = clock.ElapsedMilliseconds;
                    if (queue.Count > 0 && queue[0].Due <= now)
                    {
                        item = queue[0];
                        queue.RemoveAt(0);
                        running = true;
                    }
                    else
                    {
                        var wait = queue.Count > 0 ? Math.Min(queue[0].Due - now, 50) : 50;
                        Monitor.Wait(gate, (int)Math.Max(1, wait));
                        continue;
                    }
                }
                try
                {
                    item.Action();
                }
                catch (Exception e)
                {
                    // An exception from posted work is printed and the loop goes on, where
                    // Android's main looper lets it crash the process.
                    ReportException(e);
                }
                finally
                {
                    lock (gate)
                    {
                        running = false;
                        lastActivityMs = clock.ElapsedMilliseconds;
                        Monitor.PulseAll(gate);
                    }
                }
            }
            if (uiThread == Thread.CurrentThread)
                uiThread = null;
        }

        // Runs the action on the UI thread and waits for it; its exception is rethrown here.
        internal static void RunOnUiThreadAndWait(Action action)
        {
            RunOnUiThreadAndWait(action, Timeout.Infinite);
        }

        // As above, but gives up waiting after timeoutMs (false; the action still runs later).
        internal static bool RunOnUiThreadAndWait(Action action, int timeoutMs)
        {
            if (IsUiThread)
            {
                action();
                return true;
            }
            Exception failure = null;
            var done = new ManualResetEventSlim();
            Post(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    failure = e;
                }
                finally
                {
                    done.Set();
                }
            });
            if (!done.Wait(timeoutMs))
                return false;
            if (failure != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
            return true;
        }

        // Waits until nothing ran or printed for quietMs and nothing is due within it, at most maxMs.
        internal static bool WaitIdle(int quietMs, int maxMs)
        {
            var deadline = clock.ElapsedMilliseconds + maxMs;
            lock (gate)
            {
                while (true)
                {
                    var now = clock.ElapsedMilliseconds;
                    var busy = running || (queue.Count > 0 && queue[0].Due <= now + quietMs);
                    if (!busy && now - lastActivityMs >= quietMs)
                        return true;
                    if (now >= deadline)
                        return false;
                    Monitor.Wait(gate, 20);
                }
            }
        }

        private sealed class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                AppRuntime.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                RunOnUiThreadAndWait(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }

        // ---- Output ----

        internal static void Print(string line)
        {
            lock (gate)
                lastActivityMs = clock.ElapsedMilliseconds;
            lock (outputGate)
                Output?.Invoke(line);
        }

        internal static void ReportException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            var frame = e.StackTrace?.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0);
            Print("exception: " + e.GetType().FullName + ": " + e.Message + (frame != null ? " (" + frame + ")" : ""));
        }

        // ---- Resources ----

        internal static Application Application
        {
            get { return application; }
            set
            {
                application = value;
                resourceClass = null;
                namesById = null;
                idsByName = null;
            }
        }

        // The app's Resource class: <namespace of the Application subclass>.Resource, with a nested Layout.
        internal static Type ResourceClass
        {
            get
            {
                if (resourceClass == null && application != null)
                {
                    var appType = application.GetType();
                    var type = appType.Assembly.GetType(appType.Namespace + ".Resource");
                    if (type == null || type.GetNestedType("Layout") == null)
                        type = appType.Assembly.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.DeclaringType == null && t.GetNestedType("Layout") != null);
                    resourceClass = type;
                }
                return resourceClass;
            }
        }

        private static void LoadIds()
        {
            if (namesById != null)
                return;
            var byId = new Dictionary<int, (string kind, string name)>();
            var byName = new Dictionary<(string kind, string name), int>();
            var type = ResourceClass;
            if (type != null)
            {
                foreach (var nested in type.GetNestedTypes())
                {
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        if (field.FieldType != typeof(int))
                            continue;
                        var id = (int)field.GetValue(null);
                        byId.TryAdd(id, (nested.Name, field.Name));
                        byName[(nested.Name, field.Name)] = id;
                    }
                }
            }
            idsByName = byName;
            namesById = byId;
        }

        // (kind, name) of an id of the app's Resource class; (null, null) when unknown.
        internal static (string kind, string name) Resolve(int id)
        {
            LoadIds();
            return namesById.TryGetValue(id, out var entry) ? entry : (null, null);
        }

        internal static int IdOf(string kind, string name)
        {
            LoadIds();
            return idsByName.TryGetValue((kind, name), out var id) ? id : 0;
        }

        // <base dir>/Resources (the app's), then <base dir>/LibraryResources (the library's).
        internal static IEnumerable<string> ResourceRoots
        {
            get
            {
                yield return Path.Combine(AppContext.BaseDirectory, "Resources");
                yield return Path.Combine(AppContext.BaseDirectory, "LibraryResources");
            }
        }

        internal static string FindResourceFile(string folder, string name)
        {
            foreach (var root in ResourceRoots)
            {
                var directory = Path.Combine(root, folder);
                if (!Directory.Exists(directory))
                    continue;
                var file = Directory.GetFiles(directory)
                    .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
                if (file != null)
                    return file;
            }
            return null;
        }

        // ---- Activities ----

        internal static Activity CurrentActivity
        {
            get
            {
                lock (backStack)
                    return backStack.Count > 0 ? backStack[backStack.Count - 1] : null;
            }
        }

        internal static Activity[] BackStack
        {
            get
            {
                lock (backStack)
                    return backStack.ToArray();
            }
        }

        // As on Android, the start happens after the caller's current work (on the UI queue).
        internal static void StartActivity(Context from, Intent intent, int requestCode)
        {
            Post(() => DoStartActivity(from, intent, requestCode));
        }

        internal static void FinishActivity(Activity activity)
        {
            Post(() => DoFinishActivity(activity));
        }

        private static void DoStartActivity(Context from, Intent intent, int requestCode)
        {
            var caller = from as Activity;
            if (intent.Component == null)
            {
                // Only an explicit component is started here, with no intent resolution; where
                // Android's StartActivity throws ActivityNotFoundException, this prints a line
                // and, when a result was asked for, hands the caller result code 0 (Canceled).
                Print("activity: nothing here handles " + intent.Action);
                if (requestCode >= 0 && caller != null)
                    Guard(() => caller.PerformActivityResult(requestCode, (Result)0, null));
                return;
            }
            var covered = CurrentActivity;
            if (covered != null && covered.State == Activity.LifeState.Resumed)
                Guard(covered.PerformPause);

            Activity activity;
            try
            {
                // The activity is built by its parameterless constructor; if that fails the error
                // is printed and the covered activity is resumed, so the screen stays on it.
                activity = (Activity)Activator.CreateInstance(intent.Component);
            }
            catch (Exception e)
            {
                ReportException(e);
                if (covered != null)
                    Guard(covered.PerformResume);
                return;
            }
            activity.Intent = intent;
            activity.ResultTarget = requestCode >= 0 ? caller : null;
            activity.RequestCode = requestCode;
            activity.SetApplication(application);
            lock (backStack)
                backStack.Add(activity);
            Guard(() => activity.PerformAttachBaseContext(new ContextImpl(new Resources(new Configuration(DeviceLocale)))));
            Guard(activity.PerformCreate);
            if (activity.State == Activity.LifeState.Destroyed)
                return;
            Guard(activity.PerformStart);
            Guard(activity.PerformResume);

            // ClearTask acts here on its own, destroying every other activity top first, while on
            // Android it only takes effect together with NewTask.
            if ((intent.Flags & ActivityFlags.ClearTask) != 0)
            {
                foreach (var old in BackStack.Where(a => a != activity).Reverse())
                    Destroy(old);
            }
            else if (covered != null && covered.State != Activity.LifeState.Destroyed)
            {
                Guard(covered.PerformStop);
                if (covered.NoHistory)
                    Destroy(covered);
            }
        }

        private static void DoFinishActivity(Activity activity)
        {
            bool wasTop;
            lock (backStack)
            {
                if (!backStack.Contains(activity))
                    return;
                wasTop = backStack[backStack.Count - 1] == activity;
            }
            if (!wasTop)
            {
                Destroy(activity);
                return;
            }
            if (activity.State == Activity.LifeState.Resumed)
                Guard(activity.PerformPause);
            lock (backStack)
                backStack.Remove(activity);
            var below = CurrentActivity;
            if (activity.ResultTarget != null && activity.ResultTarget.State != Activity.LifeState.Destroyed)
                Guard(() => activity.ResultTarget.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData));
            if (below != null)
            {
                if (below.State == Activity.LifeState.Stopped)
                    Guard(below.PerformStart);
                if (below.State != Activity.LifeState.Resumed)
                    Guard(below.PerformResume);
            }
            Destroy(activity);
        }

        // Destroys every activity, top first (the end of a host session).
        internal static void DestroyAll()
        {
            foreach (var activity in BackStack.Reverse())
                Destroy(activity);
        }

        private static void Destroy(Activity activity)
        {
            if (activity.State == Activity.LifeState.Resumed)
                Guard(activity.PerformPause);
            if (activity.State == Activity.LifeState.Paused)
                Guard(activity.PerformStop);
            lock (backStack)
                backStack.Remove(activity);
            if (activity.State != Activity.LifeState.Destroyed)
                Guard(activity.PerformDestroy);
            // Receivers the activity left registered are dropped, as Android does.
            lock (receivers)
                receivers.RemoveAll(r => r.Context == activity);
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                ReportException(e);
            }
        }

        // ---- Broadcasts ----

        internal static void RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers)
                receivers.Add(new Registration { Context = context, Receiver = receiver, Filter = filter });
        }

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
                receivers.RemoveAll(r => r.Receiver == receiver);
        }

        // Delivered on the UI thread to each receiver registered for the intent's action.
        internal static void SendBroadcast(Intent intent)
        {
            // Only receivers registered at run time are reached, and one matches when its filter's
            // action equals the intent's; categories, data and further actions are not compared as
            // Android would.
            Post(() =>
            {
                Registration[] matching;
                lock (receivers)
                    matching = receivers.Where(r => r.Filter?.FilterAction == intent.Action).ToArray();
                foreach (var registration in matching)
                {
                    bool stillRegistered;
                    lock (receivers)
                        stillRegistered = receivers.Contains(registration);
                    if (stillRegistered)
                        Guard(() => registration.Receiver.OnReceive(registration.Context, intent));
                }
            });
        }

        // ---- Start of a run ----

        // Forgets everything of a previous run in this process (queue, activities, receivers, preferences).
        internal static void Reset()
        {
            lock (gate)
            {
                queue.Clear();
                Monitor.PulseAll(gate);
            }
            lock (backStack)
                backStack.Clear();
            lock (receivers)
                receivers.Clear();
            Android.Preferences.PreferenceManager.Reset();
            Locale.Default = DeviceLocale;
            Application = null;
        }
    }
}
