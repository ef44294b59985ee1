// Stands in for Mono.Android's Android.Content: Context, ContextWrapper, Intent, IntentFilter, BroadcastReceiver, shared preferences.
using System;
using System.Collections.Generic;
using Android.Bluetooth;
using Android.Content.Res;
using Android.Hardware.Usb;
using Android.Net.Wifi;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        ClearTask = 32768,
        NewTask = 268435456,
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string BluetoothService = "bluetooth";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string UsbService = "usb";
        public const string WifiService = "wifi";

        internal Context()
        {
        }

        public virtual Context ApplicationContext
        {
            get { return AppRuntime.Application; }
        }

        public virtual Looper MainLooper
        {
            get { return Looper.MainLooper; }
        }

        public virtual Resources Resources
        {
            get { return null; }
        }

        // A context whose resources are looked up in the given configuration.
        public virtual Context CreateConfigurationContext(Configuration overrideConfiguration)
        {
            return new ContextImpl(new Resources(overrideConfiguration.Copy()));
        }

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        public string GetText(int resId)
        {
            return Resources.GetString(resId);
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case InputMethodService:
                    return new InputMethodManager();
                case LayoutInflaterService:
                    return LayoutInflater.From(this);
                case UsbService:
                    return UsbManager.Instance;
                case BluetoothService:
                    return BluetoothManager.Instance;
                case WifiService:
                    return WifiManager.Instance;
                default:
                    return null;
            }
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            AppRuntime.RegisterReceiver(this, receiver, filter);
            // Always returns null, so no sticky broadcast reaches the caller; Android returns the
            // most recent sticky intent that matches the filter.
            return null;
        }

        public virtual void StartActivity(Intent intent)
        {
            AppRuntime.StartActivity(this, intent, -1);
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            AppRuntime.UnregisterReceiver(receiver);
        }
    }

    // The plain context behind an application or an activity: it owns a Resources.
    internal sealed class ContextImpl : Context
    {
        private readonly Resources resources;

        internal ContextImpl(Resources resources)
        {
            this.resources = resources;
        }

        public override Resources Resources
        {
            get { return resources; }
        }
    }

    public class ContextWrapper : Context
    {
        private Context baseContext;

        internal ContextWrapper()
        {
        }

        internal Context BaseContext
        {
            get { return baseContext; }
        }

        public override Resources Resources
        {
            get { return baseContext?.Resources; }
        }

        protected virtual void AttachBaseContext(Context @base)
        {
            if (baseContext != null)
                throw new InvalidOperationException("Base context already set");
            baseContext = @base;
        }

        // The host's call of AttachBaseContext.
        internal void PerformAttachBaseContext(Context @base)
        {
            AttachBaseContext(@base);
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public BroadcastReceiver()
        {
        }

        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor
    {
        void Apply();
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        private readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        private readonly string action;

        // The activity class the intent names (null for an action-only intent).
        internal Type Component { get; }
        internal ActivityFlags Flags { get; private set; }

        public Intent(string action)
        {
            this.action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            // The package context is ignored; Android builds a component name from its package and
            // the class, while here only the type is kept.
            Component = type;
        }

        public virtual string Action
        {
            get { return action; }
        }

        public virtual Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public virtual byte[] GetByteArrayExtra(string name)
        {
            return GetExtra<byte[]>(name, null);
        }

        public virtual sbyte GetByteExtra(string name, sbyte defaultValue)
        {
            return GetExtra(name, defaultValue);
        }

        public virtual int GetIntExtra(string name, int defaultValue)
        {
            return GetExtra(name, defaultValue);
        }

        public virtual Java.Lang.Object GetParcelableExtra(string name)
        {
            return GetExtra<Java.Lang.Object>(name, null);
        }

        public virtual string GetStringExtra(string name)
        {
            return GetExtra<string>(name, null);
        }

        public virtual Intent PutExtra(string name, string value)
        {
            return Put(name, value);
        }

        public virtual Intent PutExtra(string name, int value)
        {
            return Put(name, value);
        }

        public virtual Intent PutExtra(string name, sbyte value)
        {
            return Put(name, value);
        }

        public virtual Intent PutExtra(string name, byte[] value)
        {
            // Extras are copied, as parcelling does.
            return Put(name, value == null ? null : (byte[])value.Clone());
        }

        public virtual Intent PutExtra(string name, IParcelable value)
        {
            // Stored by reference, not copied as the byte array overload and parcelling do, so
            // later changes to the object show through the intent.
            return Put(name, value);
        }

        private Intent Put(string name, object value)
        {
            lock (extras)
                extras[name] = value;
            return this;
        }

        private T GetExtra<T>(string name, T defaultValue)
        {
            lock (extras)
                return extras.TryGetValue(name, out var value) && value is T typed ? typed : defaultValue;
        }

        public override string ToString()
        {
            // Gives only the class name or the action; Android's Intent.toString gives a summary
            // in braces listing action, component and other fields.
            return Component != null ? Component.Name : action;
        }
    }

    public class IntentFilter : Java.Lang.Object, IParcelable
    {
        internal string FilterAction { get; }

        public IntentFilter(string action)
        {
            FilterAction = action;
        }
    }
}
