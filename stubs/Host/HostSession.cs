// Stands in for the Android host: starts the app on the stand-in, turns typed commands into touches and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Runtime.Simulation;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

namespace Host
{
    /// <summary>
    /// One run of the app on the stand-in: the application, its activities, the simulated
    /// instrument, and everything printed. One session at a time per process.
    /// </summary>
    public sealed class HostSession : IDisposable
    {
        private const int QuietMs = 300;
        private const int SettleMs = 5000;
        private const int StartSettleMs = 15000;
        private const int CommandTimeoutMs = 30000;

        private readonly StringBuilder output = new StringBuilder();
        private readonly CancellationTokenSource stop = new CancellationTokenSource();
        private readonly Thread uiThread;
        private readonly SimulatedInstrument instrument;
        private Application application;
        private bool disposed;

        /// <summary>
        /// Loads the instrument table. With ownUiThread the session runs the UI queue on a thread
        /// of its own; otherwise the caller runs it with RunUiLoop (the console host's main thread).
        /// </summary>
        public HostSession(string tablePath, bool ownUiThread = true)
        {
            AppRuntime.Reset();
            AppRuntime.Output = Write;
            instrument = SimulatedInstrument.Load(tablePath);
            if (ownUiThread)
            {
                uiThread = new Thread(() => RunUiLoop()) { IsBackground = true, Name = "UI thread" };
                uiThread.Start();
            }
        }

        /// <summary>Every line printed is also written here as it comes (the console host sets it).</summary>
        public TextWriter Echo { get; set; }

        /// <summary>Everything printed so far.</summary>
        public string Output
        {
            get
            {
                lock (output)
                    return output.ToString();
            }
        }

        /// <summary>Set by the "quit" command.</summary>
        public bool Quit { get; private set; }

        /// <summary>Every whole request frame the simulated instrument received.</summary>
        public IReadOnlyList<byte[]> ReceivedFrames
        {
            get { return instrument.ReceivedFrames; }
        }

        public Activity CurrentActivity
        {
            get { return AppRuntime.CurrentActivity; }
        }

        public Application Application
        {
            get { return application; }
        }

        /// <summary>Runs the UI queue on the calling thread until the session is disposed.</summary>
        public void RunUiLoop()
        {
            AppRuntime.RunLoop(stop.Token);
        }

        /// <summary>
        /// Creates the application and starts the activity whose [Activity] has MainLauncher = true.
        /// Returns what was printed, the screen included.
        /// </summary>
        public string Start()
        {
            return Run(() =>
            {
                EnsureApplication();
                var launcher = application.GetType().Assembly.GetTypes()
                    .FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && (t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher ?? false));
                if (launcher == null)
                {
                    AppRuntime.Print("host: no activity has MainLauncher = true");
                    return;
                }
                application.StartActivity(new Intent(application, launcher));
            }, StartSettleMs);
        }

        /// <summary>
        /// Creates the application if needed and starts the given activity with an intent that
        /// extras fills in (for tests that begin behind the licence gate).
        /// </summary>
        public string StartActivity(Type activity, Action<Intent> extras = null)
        {
            return Run(() =>
            {
                EnsureApplication();
                var intent = new Intent(application, activity);
                extras?.Invoke(intent);
                application.StartActivity(intent);
            }, StartSettleMs);
        }

        /// <summary>Runs one typed command; returns what was printed, the screen included.</summary>
        public string Execute(string command)
        {
            var words = (command ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return "";
            var verb = words[0].ToLowerInvariant();
            if (verb == "quit")
            {
                Quit = true;
                return "";
            }
            if (verb == "show")
                return Run(() => { }, SettleMs);
            Action touch = null;
            string error = null;
            switch (verb)
            {
                case "click":
                    touch = WithView<View>(words, 2, out error, v => Report(v.TouchClick(), words[1], "is disabled"));
                    break;
                case "type":
                    {
                        var text = words.Length >= 3 ? RestAfter(command, 2) : "";
                        // A project view holding a text field (NotifyingEditText) takes the typing in its field.
                        touch = WithView<View>(words, 2, out error, v => Report((v as TextView ?? v.Walk().OfType<EditText>().FirstOrDefault())?.TouchType(text) ?? false, words[1], "is disabled or holds no text field"), allowMore: true);
                        break;
                    }
                case "select":
                    touch = WithView<AdapterView>(words, 3, out error, v => Report(v.TouchSelect(Number(words[2])), words[1], "did not take the selection"));
                    break;
                case "item":
                    touch = WithView<AdapterView>(words, 3, out error, v => Report(v.TouchItem(Number(words[2])), words[1], "did not take the click"));
                    break;
                case "focus":
                    touch = WithView<View>(words, 2, out error, v => Report(v.TouchFocus(true), words[1], "did not take the focus"));
                    break;
                case "date":
                    touch = WithView<DatePicker>(words, 5, out error, v => Report(v.TouchDate(Number(words[2]), Number(words[3]), Number(words[4])), words[1], "is disabled"));
                    break;
                case "value":
                    touch = WithView<NumberPicker>(words, 3, out error, v => Report(v.TouchValue(Number(words[2])), words[1], "is disabled"));
                    break;
                case "page":
                    if (words.Length != 2)
                        error = "usage: page <n>";
                    else
                        touch = () =>
                        {
                            var pager = ShownViews().OfType<ViewPager>().FirstOrDefault();
                            if (pager == null)
                                AppRuntime.Print("host: no pages on this screen");
                            else
                                pager.TouchPage(Number(words[1]));
                        };
                    break;
                case "back":
                    touch = () =>
                    {
                        var activity = AppRuntime.CurrentActivity;
                        if (activity == null)
                            AppRuntime.Print("host: no activity");
                        else if (!DialogFragment.DismissTop(activity))
                            activity.OnBackPressed();
                    };
                    break;
                case "detach":
                    touch = () => instrument.Detach();
                    break;
                case "attach":
                    touch = () => instrument.Attach();
                    break;
                default:
                    error = "host: unknown command '" + words[0] + "' (commands: " + Commands + ")";
                    break;
            }
            if (error != null)
                return Run(() => AppRuntime.Print(error), 0);
            return Run(touch, SettleMs);
        }

        public const string Commands = "click <id>, type <id> <text>, select <id> <position>, item <id> <position>, page <n>, focus <id>, "
            + "date <id> <year> <month 1-12> <day>, value <id> <n>, back, show, detach, attach, quit";

        /// <summary>The screen as the host prints it.</summary>
        public string Screen()
        {
            string screen = null;
            if (!AppRuntime.RunOnUiThreadAndWait(() => screen = BuildScreen(), CommandTimeoutMs))
                return "== (the app's UI thread is busy)\n";
            return screen;
        }

        /// <summary>Waits until the screen satisfies the predicate; false on timeout.</summary>
        public bool WaitFor(Func<string, bool> screenPredicate, int timeoutMs)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                if (screenPredicate(Screen()))
                    return true;
                if (DateTime.UtcNow >= deadline)
                    return false;
                Thread.Sleep(50);
            }
        }

        /// <summary>Waits until the UI queue has been quiet for a while (at most maxMs).</summary>
        public bool Settle(int maxMs = SettleMs)
        {
            return AppRuntime.WaitIdle(QuietMs, maxMs);
        }

        /// <summary>
        /// Ends the run: the USB modem is unplugged (so the app's connection threads end) and every
        /// activity is destroyed; then the UI queue stops.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            try
            {
                AppRuntime.RunOnUiThreadAndWait(() =>
                {
                    instrument.Detach();
                    AppRuntime.DestroyAll();
                }, CommandTimeoutMs);
            }
            catch (Exception e)
            {
                AppRuntime.ReportException(e);
            }
            stop.Cancel();
            uiThread?.Join(2000);
            if (AppRuntime.Output == (Action<string>)Write)
                AppRuntime.Output = null;
        }

        // Runs the action on the UI thread (its exception printed as a line), lets the queue
        // settle, prints the screen, and returns everything printed meanwhile.
        private string Run(Action action, int settleMs)
        {
            int mark;
            lock (output)
                mark = output.Length;
            var finished = AppRuntime.RunOnUiThreadAndWait(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    AppRuntime.ReportException(e);
                }
            }, CommandTimeoutMs);
            if (!finished)
                AppRuntime.Print("host: the app's UI thread did not finish the command within " + CommandTimeoutMs / 1000 + " s");
            else if (settleMs > 0)
                Settle(settleMs);
            if (finished)
                AppRuntime.RunOnUiThreadAndWait(() => AppRuntime.Print(BuildScreen().TrimEnd('\n')), CommandTimeoutMs);
            lock (output)
                return output.ToString(mark, output.Length - mark);
        }

        private void EnsureApplication()
        {
            if (application != null)
                return;
            var appType = Assembly.Load("RalnoNex").GetTypes()
                .First(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
            var ctor = appType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
            application = (Application)ctor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer });
            application.OnCreate();
        }

        // The touch on the view named by words[1], or an error line when the command is malformed,
        // the id unknown, or the view not on the screen.
        private Action WithView<T>(string[] words, int count, out string error, Action<T> touch, bool allowMore = false) where T : View
        {
            error = null;
            if (words.Length < count || (!allowMore && words.Length > count))
            {
                error = "host: usage: " + Commands.Split(", ").First(c => c.StartsWith(words[0].ToLowerInvariant() + " ", StringComparison.Ordinal));
                return null;
            }
            for (int i = 2; i < count && !allowMore; i++)
            {
                if (!int.TryParse(words[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
                {
                    error = "host: '" + words[i] + "' is not a number";
                    return null;
                }
            }
            var name = words[1];
            if (AppRuntime.IdOf("Id", name) == 0)
            {
                error = "host: no id '" + name + "'";
                return null;
            }
            return () =>
            {
                var id = AppRuntime.IdOf("Id", name);
                var all = AllViews().Where(v => v.Id == id).ToList();
                var shown = all.FirstOrDefault(v => v.IsShown);
                if (all.Count == 0)
                    AppRuntime.Print("host: no view '" + name + "' on this screen");
                else if (shown == null)
                    AppRuntime.Print("host: view '" + name + "' is not visible");
                else if (!(shown is T typed))
                    AppRuntime.Print("host: view '" + name + "' is a " + shown.GetType().Name + ", not a " + typeof(T).Name);
                else
                    touch(typed);
            };
        }

        private static void Report(bool taken, string name, string why)
        {
            if (!taken)
                AppRuntime.Print("host: view '" + name + "' " + why);
        }

        private static int Number(string word)
        {
            return int.Parse(word, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        // The text after the first n words of the line, as typed.
        private static string RestAfter(string line, int n)
        {
            var rest = line.TrimStart();
            for (int i = 0; i < n; i++)
            {
                var space = rest.IndexOfAny(new[] { ' ', '\t' });
                rest = space < 0 ? "" : rest.Substring(space + 1).TrimStart();
            }
            return rest;
        }

        private static IEnumerable<View> Roots()
        {
            var activity = AppRuntime.CurrentActivity;
            return activity == null ? Enumerable.Empty<View>() : activity.ViewRoots.ToList().Where(r => r != null);
        }

        private static IEnumerable<View> AllViews()
        {
            return Roots().SelectMany(Tree);
        }

        private static IEnumerable<View> ShownViews()
        {
            return AllViews().Where(v => v.IsShown);
        }

        private static IEnumerable<View> Tree(View view)
        {
            yield return view;
            if (view is ViewGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++)
                {
                    var child = group.GetChildAt(i);
                    if (child == null)
                        continue;
                    foreach (var v in Tree(child))
                        yield return v;
                }
            }
        }

        // "== <Activity>" then one line per view with an id: id name, type, text, visibility when
        // not visible. Views inside a view that is not visible are left out.
        private static string BuildScreen()
        {
            var screen = new StringBuilder();
            var activity = AppRuntime.CurrentActivity;
            if (activity == null)
                return "== (no activity)\n";
            screen.Append("== ").Append(activity.GetType().Name).Append('\n');
            foreach (var root in Roots())
                AppendViews(screen, root);
            return screen.ToString();
        }

        private static void AppendViews(StringBuilder screen, View view)
        {
            if (view.Id != 0)
            {
                var (kind, name) = AppRuntime.Resolve(view.Id);
                screen.Append("  ").Append(kind == "Id" ? name : "0x" + view.Id.ToString("x8")).Append(' ').Append(view.GetType().Name);
                var text = view.ScreenText;
                if (text != null)
                    screen.Append(" \"").Append(text.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\"", "\\\"")).Append('"');
                if (view.Visibility != ViewStates.Visible)
                    screen.Append(' ').Append(view.Visibility.ToString().ToLowerInvariant());
                if (!view.Enabled)
                    screen.Append(" disabled");
                screen.Append('\n');
            }
            if (view.Visibility != ViewStates.Visible)
                return;
            if (view is ViewGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++)
                {
                    var child = group.GetChildAt(i);
                    if (child != null)
                        AppendViews(screen, child);
                }
            }
        }

        private void Write(string line)
        {
            lock (output)
                output.Append(line).Append('\n');
            var echo = Echo;
            if (echo != null)
            {
                lock (echo)
                {
                    echo.WriteLine(line);
                    echo.Flush();
                }
            }
        }
    }
}
