// Stands in for Mono.Android's Android.OS: Handler/Looper/Message on the host's UI queue, Bundle, Build, SystemClock.
// Fixed values: Build.VERSION.SdkInt = S (31), Build.Manufacturer = "Standin", Build.Model = "Standin Phone", Build.Serial = "unknown".
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
    public interface IBinder
    {
    }

    public interface IParcelable
    {
    }

    public class BaseBundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        internal BaseBundle()
        {
        }

        public string GetString(string key)
        {
            lock (Values)
                return Values.TryGetValue(key, out var value) ? value as string : null;
        }

        public void PutString(string key, string value)
        {
            lock (Values)
                Values[key] = value;
        }
    }

    public sealed class Bundle : BaseBundle, IParcelable
    {
        public Bundle()
        {
        }
    }

    // Fixed values (see the top of the file); Serial is "unknown" as Android 8 and later report it.
    public class Build : Java.Lang.Object
    {
        public static string Manufacturer { get; } = "Standin";
        public static string Model { get; } = "Standin Phone";
        public static string Serial { get; } = "unknown";

        public class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt { get; } = BuildVersionCodes.S;
        }
    }

    public enum BuildVersionCodes
    {
        JellyBean = 16,
        M = 23,
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
    }

    // The one looper: the host's UI thread queue (AppRuntime).
    public sealed class Looper : Java.Lang.Object
    {
        private static readonly Looper main = new Looper();

        private Looper()
        {
        }

        public static Looper MainLooper
        {
            get { return main; }
        }
    }

    public class Handler : Java.Lang.Object
    {
        // The run (application) it was made in: one left from an earlier run in this process
        // delivers nothing, as that run's app is gone.
        private readonly Android.App.Application run = AppRuntime.Application;

        public Handler(Looper looper)
        {
        }

        public virtual void HandleMessage(Message msg)
        {
        }

        public Message ObtainMessage(int what)
        {
            return new Message { What = what, Target = this };
        }

        public Message ObtainMessage(int what, int arg1, int arg2)
        {
            return new Message { What = what, Arg1 = arg1, Arg2 = arg2, Target = this };
        }

        public Message ObtainMessage(int what, int arg1, int arg2, Java.Lang.Object obj)
        {
            return new Message { What = what, Arg1 = arg1, Arg2 = arg2, Obj = obj, Target = this };
        }

        public bool Post(Action action)
        {
            AppRuntime.Post(action);
            return true;
        }

        public bool SendMessage(Message msg)
        {
            msg.Target = this;
            if (run != AppRuntime.Application)
                return false;
            AppRuntime.Post(() => HandleMessage(msg));
            return true;
        }
    }

    public sealed class Message : Java.Lang.Object, IParcelable
    {
        internal Handler Target;
        internal int Arg2;
        internal Java.Lang.Object Obj;

        internal Message()
        {
        }

        public int Arg1 { get; set; }
        private Bundle data;

        // As on Android, reading Data of a message without one gives an empty bundle.
        public Bundle Data
        {
            get { return data ?? (data = new Bundle()); }
            set { data = value; }
        }
        public int What { get; set; }

        public void SendToTarget()
        {
            Target.SendMessage(this);
        }
    }

    public sealed class SystemClock : Java.Lang.Object
    {
        // Milliseconds since the machine booted.
        public static long ElapsedRealtime()
        {
            return Environment.TickCount64;
        }
    }
}
