/*
 * Activity that lists USB serial ports, asks for USB permission on the chosen one and opens the
 * test screen for it. OnCreate installs a UsbCommunicationService in the application's shared
 * CommunicationManager, then wires views, handlers and the adapter. Every scan runs through
 * PopulateUsbDeviceListAsync: it can be triggered by OnStart, the refresh button or the attach and
 * detach receivers. Each scan replaces the adapter's whole contents. The receivers are registered
 * in OnStart and removed in OnStop.
 */
using System;
using System.Collections.Generic;
using Hoho.Android.UsbSerial.Driver;
using Android.Hardware.Usb;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.OS;
using Android.Util;
using SharpAndroidLogic;
using Hoho.Android.UsbSerial.Util;
using Hoho.Android.UsbSerial.Extensions;
using System.Threading.Tasks;

namespace RalnoNex
{
  [Activity(Label = "SetupUsbConnection", Theme = "@style/GeneralActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Locale)]
  public class SetupUsbConnection : LocaleAdaptativeActivity
  {
    /// <summary>
    /// Static, so it is shared by every instance of this activity; each OnCreate replaces it with a
    /// new adapter bound to that instance's list view.
    /// </summary>
    private static SerialPortAdapter _usbPortsAdapter;
    private UsbManager _usbSerialManager;
    private UsbDeviceDetachedReceiver _usbDeviceDetachedReceiver;
    private UsbDeviceAttachedReceiver _usbDeviceAttachedReceiver;
    private const string TAG = "--- SETUP USB CONNECTION ---";
    private const bool Debug = true;
    public CommunicationManager mCommManager;
    public RefreshButton mBtnSearchUsbDevices;
    public ListView mLsvUsbDevices;
    public TextView mTxtNoDevicesFound;
    public ProgressBar mPrbOnUsbSearch;

    protected override void OnCreate(Bundle bundle) {
      base.OnCreate(bundle);
      Log.Debug(TAG, "SetupUsbConnection.OnCreate");
      _usbSerialManager = GetSystemService(Context.UsbService) as UsbManager;
      mCommManager = ((SharpApplication)this.Application).mCommunicationManager;
      // The shared CommunicationManager is switched to USB before any view exists, so later
      // screens reached from here use this service.
      mCommManager.SetCommunicationService(new UsbCommunicationService(_usbSerialManager));

      ActionBar.SetCustomView(Resource.Layout.custom_action_bar);
      ActionBar.SetDisplayShowCustomEnabled(true);
      SetContentView(Resource.Layout.setup_usb_connection);
      CommonTables.SetContext(this);
      // Views must be looked up first, because the next three steps dereference the fields filled
      // here.
      RegisterViews();
      RegisterClickEvents();
      SetupListViews();
      AdjustControlsVisibility();
    }

    private void RegisterViews() {
      mBtnSearchUsbDevices = FindViewById<RefreshButton>(Resource.Id.btnSearchUsbDevices);
      mLsvUsbDevices = FindViewById<ListView>(Resource.Id.lsvUsbDevices);
      mTxtNoDevicesFound = FindViewById<TextView>(Resource.Id.txtNoDevicesFound);
      mPrbOnUsbSearch = FindViewById<ProgressBar>(Resource.Id.prbOnUsbSearch);
    }

    private void RegisterClickEvents() {
      // Each press starts a complete rescan, not an incremental update.
      mBtnSearchUsbDevices.Click += async (sender, e) => await PopulateUsbDeviceListAsync();
      mLsvUsbDevices.ItemClick += UsbDeviceClick;
    }

    private void SetupListViews() {
      _usbPortsAdapter = new SerialPortAdapter(ApplicationContext);
      mLsvUsbDevices.Adapter = _usbPortsAdapter;
    }

    private void AdjustControlsVisibility() {
      mTxtNoDevicesFound.Visibility = ViewStates.Gone;
      mPrbOnUsbSearch.Visibility = ViewStates.Gone;
    }

    // Fill in the list of available USB Devices
    private async Task PopulateUsbDeviceListAsync() {
      // Shows the busy state, awaits the prober, rebuilds the adapter from every port of every
      // driver, and then restores the controls.
      Log.Debug(TAG, "Searching for USB devices");
      SetUIOnSearchState();
      var allDrivers = await FindAllDriversAsync(_usbSerialManager);
      // The adapter is emptied once the prober answers, with no await before the ports are added,
      // so overlapping scans do not list a port twice; a rescan always rebuilds the whole list
      // rather than merging.
      _usbPortsAdapter.Clear();

      foreach (IUsbSerialDriver driver in allDrivers) {
        var ports = driver.Ports;
        // The plural suffix follows the port count: one port logs "1 port", three log "3 ports".
        Log.Info(TAG, string.Format("+ {0}: {1} port{2}", driver, ports.Count, ports.Count == 1 ? string.Empty : "s"));

        foreach (var usbPort in ports)
          _usbPortsAdapter.Add(usbPort);
      }

      // Tells the list view to redraw from the rebuilt adapter contents.
      _usbPortsAdapter.NotifyDataSetChanged();
      OnSearchFinished();
    }

    private void SetUIOnSearchState() {
      mBtnSearchUsbDevices.Refresh();
      mPrbOnUsbSearch.Visibility = ViewStates.Visible;
    }

    /// <summary>
    /// Wraps the library's default prober so the whole scan goes through one call that can be
    /// awaited.
    /// </summary>
    internal static Task<IList<IUsbSerialDriver>> FindAllDriversAsync(UsbManager usbManager) {
      return UsbSerialProber.GetDefaultProber().FindAllDriversAsync(usbManager);
    }

    /// <summary>
    /// An async void handler has no caller to receive an exception, so failures in the permission
    /// request or the activity launch are caught and logged here.
    /// </summary>
    private async void UsbDeviceClick(Object sender, ListView.ItemClickEventArgs e) {
      try {
        await TestUsbDevice(e);
      }
      catch (Exception ex) {
        Log.Debug(TAG, "Error in testing selected device: " + ex.Message);
      }
    }

    private async Task TestUsbDevice(ListView.ItemClickEventArgs e) {
      Log.Debug(TAG, "Pressed item " + e.Position.ToString());
      // Rejects any position outside the adapter; with three ports, position 3 is refused.
      if (e.Position >= _usbPortsAdapter.Count) {
        Log.Debug(TAG, "Illegal position.");
        return;
      }

      var selectedPort = _usbPortsAdapter[e.Position];
      // Awaits the user's answer to the system permission prompt for the port's underlying USB
      // device.
      bool userGrantedPermission = await _usbSerialManager.RequestPermissionAsync(selectedPort.Driver.Device, this);
      if (userGrantedPermission) {
        var usbTestIntent = new Intent(this, typeof(TestUsbConnection));
        // The port is wrapped in UsbDeviceInfo so it can travel as an intent extra; it can only be
        // read back under this exact key string.
        usbTestIntent.PutExtra("Usb Serial Port Info", new UsbDeviceInfo(selectedPort));
        StartActivity(usbTestIntent);
        OverridePendingTransition(Resource.Animation.pull_in_rigth, Resource.Animation.push_out_left);
      }
      else // Usb permission not granted
        Toast.MakeText(this, Resource.String.Str_usbPermissionDenied, ToastLength.Long).Show();
    }

    /// <summary>
    /// Runs each time the activity comes to the foreground, so the list is rebuilt after any
    /// devices changed while the activity was stopped.
    /// </summary>
    protected override async void OnStart() {
      base.OnStart();
      RegisterBroadcastReceivers();
      await PopulateUsbDeviceListAsync();
    }

    private void RegisterBroadcastReceivers() {
      _usbDeviceDetachedReceiver = new UsbDeviceDetachedReceiver(this);
      RegisterReceiver(_usbDeviceDetachedReceiver, new IntentFilter(UsbManager.ActionUsbDeviceDetached));

      _usbDeviceAttachedReceiver = new UsbDeviceAttachedReceiver(this);
      RegisterReceiver(_usbDeviceAttachedReceiver, new IntentFilter(UsbManager.ActionUsbDeviceAttached));
    }

    /// <summary>
    /// Undoes SetUIOnSearchState. The "no devices" text is shown only when the scan left the
    /// adapter empty.
    /// </summary>
    private void OnSearchFinished() {
      Log.Debug(TAG, " SetupUsbConnection.OnSearchFinished");
      mPrbOnUsbSearch.Visibility = ViewStates.Gone;
      mBtnSearchUsbDevices.StopRefresh();

      if (_usbPortsAdapter.Count == 0) {
        mTxtNoDevicesFound.Visibility = ViewStates.Visible;
      }
      else
        mTxtNoDevicesFound.Visibility = ViewStates.Gone;
    }

    public override void OnBackPressed() {
      base.OnBackPressed();
      Finish();
      // These transitions mirror the ones used when the test screen is opened, so leaving animates
      // in the opposite direction.
      OverridePendingTransition(Resource.Animation.pull_in_left, Resource.Animation.push_out_rigth);
    }

    /// <summary>
    /// Receivers registered in OnStart are removed in OnStop; the catch covers unregistering a
    /// receiver that is not registered, which Android reports with an exception.
    /// </summary>
    protected override void OnStop() {
      base.OnStop();
      try {
        UnregisterBroadcastReceivers();
      }
      catch (Exception ex) {
        Log.Debug(TAG, "Exception while unregistering receivers: " + ex.Message);
      }
    }

    /// <summary>
    /// The fields stay null until the first OnStart, so the null checks skip any receiver that was
    /// never created.
    /// </summary>
    private void UnregisterBroadcastReceivers() {
      var detachedReceiver = _usbDeviceDetachedReceiver;
      var attachedReceiver = _usbDeviceAttachedReceiver;
      if (detachedReceiver != null) {
        UnregisterReceiver(detachedReceiver);
      }

      if (attachedReceiver != null) {
        UnregisterReceiver(attachedReceiver);
      }
    }

    class UsbDeviceDetachedReceiver : BroadcastReceiver
    {
      private readonly SetupUsbConnection activity;
      private readonly string TAG = typeof(UsbDeviceDetachedReceiver).Name;
      public UsbDeviceDetachedReceiver(SetupUsbConnection activity) {
        this.activity = activity;
      }

      /// <summary>
      /// The device from the intent is only used for logging. The activity then rescans everything
      /// rather than removing a single entry.
      /// </summary>
      public async override void OnReceive(Context context, Intent intent) {
        var usbDevice = intent.GetParcelableExtra(UsbManager.ExtraDevice) as UsbDevice;
        Log.Info(TAG, "USB device detached: " + usbDevice.DeviceName);
        await activity.PopulateUsbDeviceListAsync();
      }
    }

    class UsbDeviceAttachedReceiver : BroadcastReceiver
    {
      private readonly SetupUsbConnection activity;
      private readonly string TAG = typeof(UsbDeviceAttachedReceiver).Name;
      public UsbDeviceAttachedReceiver(SetupUsbConnection activity) {
        this.activity = activity;
      }

      /// <summary>
      /// Like the detach receiver, it logs the device and then triggers a full rescan of the list.
      /// </summary>
      public async override void OnReceive(Context context, Intent intent) {
        var usbDevice = intent.GetParcelableExtra(UsbManager.ExtraDevice) as UsbDevice;
        Log.Info(TAG, "USB device attached: " + usbDevice.DeviceName);
        await activity.PopulateUsbDeviceListAsync();
      }
    }
  }
}
