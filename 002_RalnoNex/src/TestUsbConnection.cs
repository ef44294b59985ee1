/*
 * Opens the USB serial port chosen on the previous screen and moves on to SetupHART once the
 * communication manager reports a connection. OnCreate routes the manager's messages to a
 * main-looper handler. OnStart finds the driver that matches the vendor and device ids in the
 * launching intent and calls Connect on the requested port. The handler reacts to the
 * connection-state and connection-problem messages that follow. An exception during the lookup, or
 * a reported connection failure, shows a USB error toast and closes the screen.
 */
using System;
using Android.App;
using Android.Content;
using Android.Hardware.Usb;
using Android.OS;
using Android.Util;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using SharpAndroidLogic;
using System.Linq;
using RalnoNex.Fragments;

namespace RalnoNex
{
    [Activity(Label = "TestUsbConnection", Theme = "@style/NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class TestUsbConnection : LocaleAdaptativeActivity
    {
        private const string TAG = " --- TEST USB CONNECTION ---"; const bool Debug = true;
        public CommunicationManager mCommManager;

        private UsbManager _usbManager;
        public TextView mTextConnectingUsb;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _usbManager = GetSystemService(Context.UsbService) as UsbManager;
            mCommManager = ((SharpApplication)Application).mCommunicationManager;
            mCommManager.MessageHandler = new TestUsbConnectionHandler(this);

            SetContentView(Resource.Layout.activity_test_usb);

            mTextConnectingUsb = FindViewById<TextView>(Resource.Id.textConnectingUsb);
        }

        /// <summary>
        /// Exceptions thrown inside AttemptConnectionAsync surface at the await and are handled
        /// here. These include a missing intent extra, no matching driver and a bad port.
        /// </summary>
        protected override async void OnStart()
        {
            base.OnStart();

            try
            {
                await AttemptConnectionAsync();
            }
            catch (Exception e)
            {
                Log.Debug(TAG, "Error trying to connect to USB device: " + e.Message);
                Toast.MakeText(this, Resource.String.USBConnectionError, ToastLength.Long).Show();
                Finish();
                OverridePendingTransition(Resource.Animation.replace_left_out, Resource.Animation.replace_right_in);
            }
        }

        private async System.Threading.Tasks.Task AttemptConnectionAsync()
        {
            Log.Debug(TAG, "AttemptingConnectionAsync");

            // A missing extra leaves serialPortInfo null, so reading VendorId throws and OnStart
            // reports the USB error.
            UsbDeviceInfo serialPortInfo = Intent.GetParcelableExtra("Usb Serial Port Info") as UsbDeviceInfo;
            int vendorId = serialPortInfo.VendorId;
            int deviceId = serialPortInfo.DeviceId;
            int portNumber = serialPortInfo.PortNumber;

            var availableDrivers = await SetupUsbConnection.FindAllDriversAsync(_usbManager);

            // The first driver whose device has both the stored vendor id and device id is used.
            // If none matches, an exception is thrown and ends in OnStart's catch.
            var driverUsed = availableDrivers.Where(d => d.Device.VendorId == vendorId && d.Device.DeviceId == deviceId)
                .FirstOrDefault()
                ?? throw new Exception("Driver specified by SetupUsbConnection not found.");

            // A port number outside the driver's port list throws from the indexer before ?? is
            // reached; both cases end in OnStart's catch.
            var port = driverUsed.Ports[portNumber]
                ?? throw new Exception("No serial port found.");

            Log.Debug(TAG, "port =" + port);

            // Success is not reported here but through CONNECTION_STATE_CHANGE with STATE_CONNECTED on the
            // handler.
            mCommManager.Connect(port);
        }

        /// <summary>
        /// The base method is not called, so a back press only shows a wait message, and the screen
        /// stays until the handler finishes it.
        /// </summary>
        public override void OnBackPressed()
        {
            Toast.MakeText(this, Resource.String.POPUP_LineSetup_PleaseWait, ToastLength.Short).Show();
        }

        #region --- HANDLER CLASS ---

        /// <summary>
        /// Bound to the main looper, so its handling runs on the UI thread. Message types other
        /// than the two handled below are ignored.
        /// </summary>
        private class TestUsbConnectionHandler : Handler
        {
            readonly TestUsbConnection _testConn;
            public TestUsbConnectionHandler(TestUsbConnection testConn)
                : base(Looper.MainLooper)
            {
                _testConn = testConn;
            }

            public override void HandleMessage(Message msg)
            {
                switch ((MessageType)msg.What)
                {
                    case MessageType.CONNECTION_STATE_CHANGE:

                        Log.Debug(TAG, "MESSAGE_STATE_CHANGE: " + msg.Arg1.ToString());

                        // Only STATE_CONNECTED moves on to SetupHART; connecting and none leave the
                        // screen waiting.
                        switch ((ConnectionState)msg.Arg1)
                        {
                            case ConnectionState.STATE_CONNECTED:

                                Intent intent = new Intent(_testConn, typeof(SetupHART));
                                _testConn.StartActivity(intent);
                                // Finishing after starting SetupHART keeps this screen out of the
                                // back stack.
                                _testConn.Finish();
                                _testConn.OverridePendingTransition(Resource.Animation.push_left_in, Resource.Animation.push_right_out);
                                break;

                            //We do nothing for these
                            case ConnectionState.STATE_CONNECTING:
                            case ConnectionState.STATE_NONE:
                                break;
                        }
                        break;


                    case MessageType.CONNECTION_PROBLEM:

                        Log.Info(TAG, "MESSAGE_CONNECTION_PROBLEM: " + msg.Arg1.ToString());

                        switch ((ConnectionState)msg.Arg1)
                        {
                            case ConnectionState.STATE_CONNECTION_FAIL:

                                // Disconnect runs before the toast and finish. A lost connection
                                // and any other state are left alone here.
                                _testConn.mCommManager.Disconnect();
                                Toast.MakeText(_testConn, Resource.String.USBConnectionError, ToastLength.Short).Show();
                                _testConn.Finish();
                                _testConn.OverridePendingTransition(Resource.Animation.replace_left_out, Resource.Animation.replace_right_in);
                                break;

                            //We do nothing for these
                            case ConnectionState.STATE_CONNECTION_LOST:
                            default:
                                break;
                        }
                        break;
                }
            }
        }
        #endregion
    }
}
